/*
 * Keeps the client's alliance-tech donation state: the donate cooldown timestamps and one
 * AllianceTechDonateData per tech id, filled from server payloads. OnGameModeReady sends a single
 * getResearches load for players in an alliance. Decode, also reached through Update, merges
 * whichever cool_down and donate sections it finds. Entries are updated in place or added but
 * never removed, and GetDonateData returns null for ids not yet decoded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;


public class AllianceTechManager
{
    public struct Param
    {
        public const string COOL_DOWN = "cool_down";
        public const string COOL_DOWN_CD = "cd";
        public const string COOL_DOWN_DONATETIME = "can_donation";
        public const string DONATE = "donate";
    }

    private int _codeDownTime;
    public int codeDownTime { get { return _codeDownTime; } }

    private int _donateTime;

    /// <summary>
    /// Donating is allowed once the stored can_donation timestamp is earlier than server time. It
    /// is also allowed while that timestamp is still 0, before any decode.
    /// </summary>
    public bool canDonate
    {
        get { return _donateTime < NetServerTime.inst.ServerTimestamp; }
    }

    private Dictionary<int, AllianceTechDonateData> _datas = new Dictionary<int, AllianceTechDonateData>();

    private bool initialized = false;

    /// <summary>
    /// initialized is set even when the player has no alliance, so later calls send nothing.
    /// </summary>
    public void OnGameModeReady()
    {
        if (!initialized)
        {
            if (PlayerData.inst.allianceId > 0)
            {
                RequestManager.inst.SendLoader("AllianceTech:getResearches", null, null, true, false);
            }
            initialized = true;
        }
    }

    public void LoadData()
    {

    }

    public void ResearchTech()
    {

    }

    public void MarkTech()
    {

    }

    public void ServerPush_MarchChanged()
    {

    }

    public void SeverPush_JobComplete()
    {
    }

    public void Decode(object orgData)
    {
        Hashtable hashtable;
        DatabaseTools.CheckAndParseOrgData(orgData, out hashtable);
        Hashtable coolDownHashtable;
        if (DatabaseTools.CheckAndParseOrgData(hashtable[Param.COOL_DOWN], out coolDownHashtable))
        {
            DatabaseTools.UpdateData(coolDownHashtable, Param.COOL_DOWN_CD, ref _codeDownTime);
            DatabaseTools.UpdateData(coolDownHashtable, Param.COOL_DOWN_DONATETIME, ref _donateTime);
        }

        Hashtable donateHashTable = null;
        if (DatabaseTools.CheckAndParseOrgData(hashtable[Param.DONATE], out donateHashTable))
        {
            foreach (var key in donateHashTable.Keys)
            {
                // Keys are tech ids in string form; int.Parse throws on a non-numeric key.
                int id = int.Parse(key.ToString());
                if (_datas.ContainsKey(id))
                {
                    // Existing entries are decoded in place, so an object already returned by
                    // GetDonateData sees the new values.
                    _datas[id].Decode(id, donateHashTable[key]);
                }
                else
                {
                    AllianceTechDonateData data = new AllianceTechDonateData();
                    data.Decode(id, donateHashTable[key]);
                    _datas.Add(id, data);
                }
            }
        }
    }

    public void Update(object orgData)
    {
        Decode(orgData);
    }

    public AllianceTechDonateData GetDonateData(int key)
    {
        if (_datas.ContainsKey(key))
        {
            return _datas[key];
        }
        return null;
    }
}
