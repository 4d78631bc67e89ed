/*
 * Holds gem handbook entries from config and looks them up. BuildDB hands the raw table and the
 * "id" column name to ConfigParse, which assigns two maps over the same entries, one keyed by the
 * string id and one by the integer internalId. Each Get overload reads one map and returns null on
 * a miss. Clear empties and drops both maps, so Get works only between BuildDB and Clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EquipmentGemHandbookInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "sort_id")]
    public string sortId;

    [Config(Name = "priority")]
    public int priority;

    [Config(Name = "name")]
    public string name;

    /// <summary>
    /// Runs name through Utils.XLAT on every read; nothing is cached.
    /// </summary>
    public string LocName {
        get {
            return Utils.XLAT (name);
        }
    }
}


public class ConfigEquipmentGemHandbook
{
    private Dictionary<string, EquipmentGemHandbookInfo> m_DataByID;
    private Dictionary<int, EquipmentGemHandbookInfo> m_DataByInternalID;

    public void BuildDB(object res)
    {
        var parse = new ConfigParse();
        parse.Parse<EquipmentGemHandbookInfo, string>(res as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
    }

    public EquipmentGemHandbookInfo Get(string id)
    {
        EquipmentGemHandbookInfo ret = null;
        m_DataByID.TryGetValue(id, out ret);
        return ret;
    }

    public EquipmentGemHandbookInfo Get(int internalId)
    {
        EquipmentGemHandbookInfo ret = null;
        m_DataByInternalID.TryGetValue(internalId, out ret);
        return ret;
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
