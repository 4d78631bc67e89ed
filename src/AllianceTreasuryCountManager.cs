/*
 * Holds the player's count of unopened alliance chests in a lazily created singleton and notifies
 * a single delegate when the count changes. The count arrives by two paths. One is pushes on the
 * "alliance_treasury_vault_count" message-hub port, which Init subscribes to. The other is
 * SetUnopendChestCount, which AllianceTreasuryVaultPayload calls after loading the chest list.
 */
using System.Collections;

public class AllianceTreasuryCountManager
{
    private static AllianceTreasuryCountManager _Instance = null;
    public static AllianceTreasuryCountManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new AllianceTreasuryCountManager();
            }
            return _Instance;
        }
    }

    protected int _unOpenedChestCount = 0;
    public int UnOpenedChestCount
    {
        get { return _unOpenedChestCount; }
        set { _unOpenedChestCount = value; }
    }

    public delegate void TreasuryCountChangedHandler(int chestLibraryCount);
    public TreasuryCountChangedHandler OnTreasuryCountChanged;

    public void Init()
    {
        // Clearing the delegate drops every listener attached before Init.
        OnTreasuryCountChanged = null;
        var msgHub = MessageHub.inst;
        var port2 = msgHub.GetPortByAction("alliance_treasury_vault_count");
        port2.AddEvent(OnTreasuryVaultCountChanged);
    }

    public void SetUnopendChestCount(int unopendChestCount)
    {
        _unOpenedChestCount = unopendChestCount;
        if(OnTreasuryCountChanged != null)
        {
            OnTreasuryCountChanged(_unOpenedChestCount);
        }
    }


    protected void OnTreasuryVaultCountChanged(object data)
    {
        Hashtable hash = data as Hashtable;
        if (hash != null)
        {
            if (hash.ContainsKey("count_list"))
            {
                Hashtable countListHash = hash["count_list"] as Hashtable;
                if (countListHash != null)
                {
                    // The push holds counts for several users, keyed by uid as a string, and only
                    // the current player's entry is read. A value that fails to parse sets the
                    // count to 0.
                    if (countListHash.ContainsKey(PlayerData.inst.uid.ToString()))
                    {
                        int.TryParse(countListHash[PlayerData.inst.uid.ToString()].ToString(), out _unOpenedChestCount);
                    }
                }
            }
        }
        // Listeners are notified even when the push lacked the player's entry; they then receive
        // the unchanged count.
        if (OnTreasuryCountChanged != null)
        {
            OnTreasuryCountChanged(UnOpenedChestCount);
        }
    }
}
