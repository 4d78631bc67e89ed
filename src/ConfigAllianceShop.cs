/*
 * Keeps alliance store rows parsed from a Hashtable resource in two views: a dictionary keyed by
 * internal id, and a copy sorted by internal id that callers can page through by position. BuildDB
 * must run first. Before it runs, the list is empty, so the count is 0 and every lookup returns
 * null.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance store table: rows by internal id, and by position in internal id order for the
/// store's list.
/// </summary>
public class ConfigAllianceShop
{
    private Dictionary<int, AllianceShopInfo> datas;
    private List<AllianceShopInfo> sortedList = new List<AllianceShopInfo>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceShopInfo>(res as Hashtable, out datas);
        sortedList = new List<AllianceShopInfo>(datas.Values);
        // Sorting by ascending internal id puts the smallest id at index 0. For example, rows with
        // ids 7, 3 and 5 are listed as 3, 5, 7.
        sortedList.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    public int GetAllianceShopInfoCount()
    {
        return sortedList.Count;
    }

    public AllianceShopInfo GetAllianceShopInfoByIndex(int index)
    {
        // An index outside 0..Count-1 returns null instead of throwing, so an empty list is safe
        // to probe.
        if (index < 0 || index >= sortedList.Count)
            return null;
        return sortedList[index];
    }

    public AllianceShopInfo GetByInternalId(int internalId)
    {
        AllianceShopInfo info = null;
        if (datas != null)
            datas.TryGetValue(internalId, out info);
        return info;
    }
}
