/*
 * Loads treasury rows through ConfigParse into maps keyed by id and by internal id, then copies
 * every entry with a non-empty id into a list sorted by internal id ascending. GetTreasuryInfoList
 * hands out that list, and Get looks a row up by internal id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class TreasuryInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;
    [Config(Name = "duration")]
    public float duration;
    [Config(Name = "gold_min")]
    public long minGoldCount;
    [Config(Name = "gold_max")]
    public long maxGoldCount;
    [Config(Name = "interests")]
    public float interests;        //收益率
    [Config(Name = "unlock_type")]
    public int unlockType;
}

public class ConfigTreasury
{
    Dictionary<string, TreasuryInfo> datas;
    private Dictionary<int, TreasuryInfo> dicByUniqueId;
    private List<TreasuryInfo> treasuryInfoList = new List<TreasuryInfo>();
    public void BuildDB(System.Object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<TreasuryInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);

        Dictionary<string, TreasuryInfo>.ValueCollection.Enumerator enumer = datas.Values.GetEnumerator();
        while (enumer.MoveNext())
        {
            if (enumer.Current == null) continue;
            if (string.IsNullOrEmpty(enumer.Current.id)) continue;
            treasuryInfoList.Add(enumer.Current);
        }
        treasuryInfoList.Sort(SortByID);
    }

    public List<TreasuryInfo> GetTreasuryInfoList()
    {
        // Returns the stored list itself, so changes a caller makes show up in later calls.
        return treasuryInfoList;
    }

    public TreasuryInfo Get(int interalId)
    {
        // Null when the id is missing; throws if BuildDB has not run, since the map is still null.
        if (dicByUniqueId.ContainsKey(interalId))
            return dicByUniqueId[interalId];
        return null;
    }

    public int SortByID(TreasuryInfo a, TreasuryInfo b)
    {
        // Ascending order: internal ids 3 and 7 give -1, so 3 comes first.
        return a.internalId.CompareTo(b.internalId);
    }
}
