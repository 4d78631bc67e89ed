/*
 * Holds the gem handbook sort entries from config, built and looked up the same way as the gem
 * handbook table. BuildDB assigns a string-id map and an internalId map, the Get overloads return
 * null on a miss, and Clear drops both maps. GetDatas copies the id map's values into a new list
 * ordered by priority, so callers can reorder it freely.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EquipmentGemHandbookSortInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "slot_type")]
    public string slotType;

    [Config(Name = "priority")]
    public int priority;

    [Config(Name = "name")]
    public string name;

    public string LocName {
        get {
            return Utils.XLAT (name);
        }
    }
}


public class ConfigEquipmentGemHandbookSort
{
    private Dictionary<string, EquipmentGemHandbookSortInfo> m_DataByID;
    private Dictionary<int, EquipmentGemHandbookSortInfo> m_DataByInternalID;

    public void BuildDB(object res)
    {
        var parse = new ConfigParse();
        parse.Parse<EquipmentGemHandbookSortInfo, string>(res as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
    }

    public EquipmentGemHandbookSortInfo Get(string id)
    {
        EquipmentGemHandbookSortInfo ret = null;
        m_DataByID.TryGetValue(id, out ret);
        return ret;
    }

    public EquipmentGemHandbookSortInfo Get(int internalId)
    {
        EquipmentGemHandbookSortInfo ret = null;
        m_DataByInternalID.TryGetValue(internalId, out ret);
        return ret;
    }

    public List<EquipmentGemHandbookSortInfo> GetDatas()
    {
        List<EquipmentGemHandbookSortInfo> configs = new List<EquipmentGemHandbookSortInfo>();
        // Reads the id map, which BuildDB must have assigned; each entry appears in the result
        // once.
        var enumerator = m_DataByID.GetEnumerator();
        while (enumerator.MoveNext())
        {
            EquipmentGemHandbookSortInfo config = enumerator.Current.Value;
            configs.Add(config);
        }
        // List.Sort is not a stable sort, so entries with equal priority have no guaranteed
        // relative order.
        configs.Sort(Compare);
        return configs;
    }

    private int Compare(EquipmentGemHandbookSortInfo a, EquipmentGemHandbookSortInfo b)
    {
        // Ascending by priority: a at 2 and b at 5 give Math.Sign(-3) = -1, so a sorts before b.
        return Math.Sign(a.priority - b.priority);
    }

    public void Clear()
    {
        if (m_DataByID != null)
        {
            m_DataByID.Clear();
            m_DataByID = null;
        }

        if (m_DataByInternalID != null)
        {
            m_DataByInternalID.Clear();
            m_DataByInternalID = null;
        }
    }
}
