/*
 * Parses the scroll combine table, in which each record pairs a scroll chip ID with a scroll ID
 * and a chance. BuildDB then gathers all scroll IDs for each chip into combineTarget, which
 * GetCombineTarget reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigEquipmentScrollCombineInfo
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;

    [ConfigAttribute(Name = "scroll_chip_id")]
    public int scrollChipID;

    [ConfigAttribute(Name = "scroll_id")]
    public int scrollID;

    [ConfigAttribute(Name = "chance")]
    public int chance;
}

public class ConfigEquipmentScrollCombine
{
    private Dictionary<string, ConfigEquipmentScrollCombineInfo> datas;
    private Dictionary<int, ConfigEquipmentScrollCombineInfo> dicByUniqueId;
    private Dictionary<int, List<int>> combineTarget;
    ConfigParse parse = new ConfigParse();

    public ConfigEquipmentScrollCombine()
    {
    }

    public void BuildDB(object res)
    {
        parse.Parse<ConfigEquipmentScrollCombineInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        combineTarget = new Dictionary<int, List<int>>();
        foreach(ConfigEquipmentScrollCombineInfo combineInfo in dicByUniqueId.Values)
        {
            if(!combineTarget.ContainsKey(combineInfo.scrollChipID))
            {
                combineTarget.Add(combineInfo.scrollChipID, new List<int>());
            }
            // A chip with several records collects all their scroll IDs in the map's enumeration
            // order, and a repeated scroll ID is kept twice.
            combineTarget[combineInfo.scrollChipID].Add(combineInfo.scrollID);
        }
    }

    /// <summary>
    /// The key here is the scroll_chip_id column value of the records.
    /// </summary>
    public List<int> GetCombineTarget(int scrollChipInternalID)
    {
        List<int> targetList = null;
        // TryGetValue leaves targetList null for a chip with no records, so callers get null
        // rather than an empty list. The returned list is the stored one itself.
        combineTarget.TryGetValue(scrollChipInternalID, out targetList);
        return targetList;
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }
}
