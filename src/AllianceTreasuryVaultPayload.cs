/*
 * Caches the alliance's sent chests and its treasury point in a lazily created singleton shared by
 * the chest pages. LoadTreasuryList replaces the cached list from
 * "TreasuryVault:getTreasuryVaultList", sorts it with AllianceTreasuryVaultData.CompareTo and
 * forwards the server's unopened count to AllianceTreasuryCountManager. LoadAllianceTreasuryPoint
 * refreshes AllianceTreasuryPoint. Both run their callback after every reply. TryRemoveExpired
 * prunes the list in place, and since AllSendedChestData returns that list itself, pages holding
 * it see the changes.
 */
using DB;
using System.Collections;
using System.Collections.Generic;

public class AllianceTreasuryVaultPayload
{
    private static AllianceTreasuryVaultPayload _instance;
    public static AllianceTreasuryVaultPayload Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AllianceTreasuryVaultPayload();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Read by AllianceChestPage as its current score. It keeps its value when a load fails.
    /// </summary>
    public int AllianceTreasuryPoint = 0;

    protected List<AllianceTreasuryVaultData> _allSendedChestData = new List<AllianceTreasuryVaultData>();
    public List<AllianceTreasuryVaultData> AllSendedChestData
    {
        get { return _allSendedChestData; }
    }

    /// <summary>
    /// Counts chests whose status is not "done" and that the current player has not claimed.
    /// Expired chests still count until TryRemoveExpired drops them.
    /// </summary>
    public int GetUnOpenedChestCount()
    {
        int count = 0;
        for(int i = 0; i < _allSendedChestData.Count; i++)
        {
            if(_allSendedChestData[i].status != AllianceTreasuryVaultData.STATUS_DONE
                && _allSendedChestData[i].HaveClaimed(PlayerData.inst.uid) == false)
            {
                count++;
            }
        }
        return count;
    }

    public void LoadTreasuryList(System.Action callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("alliance_id", PlayerData.inst.allianceId);

        RequestManager.inst.SendRequest("TreasuryVault:getTreasuryVaultList", postData, (bool ret, object data) =>
        {
            // The list is cleared before the success check, so a failed request leaves it empty
            // while the callback still runs.
            _allSendedChestData.Clear();

            if (ret)
            {
                Hashtable hash = data as Hashtable;
                if (hash != null && hash.ContainsKey("list"))
                {
                    ArrayList arrayList = hash["list"] as ArrayList;

                    if (arrayList != null)
                    {
                        foreach (var data2 in arrayList)
                        {
                            Hashtable hash2 = data2 as Hashtable;
                            if (hash2 == null)
                            {
                                continue;
                            }
                            AllianceTreasuryVaultData helpReplayItemData = new AllianceTreasuryVaultData();
                            helpReplayItemData.Decode(hash2);
                            _allSendedChestData.Add(helpReplayItemData);
                        }
                    }
                }


                if(hash != null)
                {
                    if (hash.ContainsKey("alliance_treasury_vault_count"))
                    {
                        int tempCount = 0;
                        int.TryParse(hash["alliance_treasury_vault_count"].ToString(), out tempCount);
                        // Pushes the count into the count manager, which notifies its listener
                        // immediately.
                        AllianceTreasuryCountManager.Instance.SetUnopendChestCount(tempCount);
                    }
                }

                _allSendedChestData.Sort();
            }


            if (callback != null)
            {
                callback();
            }

        }, true);
    }



    public void LoadAllianceTreasuryPoint(System.Action callback)
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("alliance_id", PlayerData.inst.allianceId);

        RequestManager.inst.SendRequest("Alliance:getAllianceTreasuryPoint", postData, (bool ret, object data) =>
        {
            if (ret)
            {
                Hashtable hash = data as Hashtable;
                if(hash != null && hash.ContainsKey("treasury_point"))
                {
                    // A value that doesn't parse sets the point to 0.
                    int.TryParse(hash["treasury_point"].ToString(), out AllianceTreasuryPoint);
                }
            }            

            if (callback != null)
            {
                callback();
            }

        }, true);
    }

    public bool TryRemoveExpired()
    {
        bool removeExpired = false;
        // Iterating from the end keeps RemoveAt from shifting entries not yet checked. A chest
        // counts as expired once expireTime is below the server timestamp.
        for (int i = _allSendedChestData.Count - 1; i >= 0; i--)
        {
            if (_allSendedChestData[i].expireTime < NetServerTime.inst.ServerTimestamp)
            {
                _allSendedChestData.RemoveAt(i);
                removeExpired = true;
            }
        }
        return removeExpired;
    }
}
