/*
 * Parses the battle wounded table, each record holding a float loss rate and an integer wound
 * rate. Records are returned by string ID or internal ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ConfigBattleWoundedData
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string id;
    [ConfigAttribute(Name = "loss_rate")]
    public float loss_rate = 0 ;
    [ConfigAttribute(Name = "wound_rate")]
    public int wound_rate = 0 ; 
}

public class ConfigBattleWounded
{
    private Dictionary<string, ConfigBattleWoundedData> m_BattleWoundedByUniqueId;
    private Dictionary<int, ConfigBattleWoundedData> m_BattleWoundedByInternalId;

    public ConfigBattleWounded()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ConfigBattleWoundedData, string>(res as Hashtable, "id", out m_BattleWoundedByUniqueId, out m_BattleWoundedByInternalId);
    }

    public ConfigBattleWoundedData GetData(int internalId)
    {
        ConfigBattleWoundedData data = null;
        // An unknown ID gives null instead of throwing, but after Clear the maps are null and this
        // lookup throws NullReferenceException.
        m_BattleWoundedByInternalId.TryGetValue(internalId, out data);
        return data;
    }

    public ConfigBattleWoundedData GetData(string id)
    {
        ConfigBattleWoundedData data = null;
        m_BattleWoundedByUniqueId.TryGetValue(id, out data);
        return data;
    }

    public void Clear()
    {
        // Both maps are emptied and dropped, so BuildDB must run again before the next lookup.
        if (m_BattleWoundedByUniqueId != null)
        {
            m_BattleWoundedByUniqueId.Clear();
            m_BattleWoundedByUniqueId = null;
        }

        if (m_BattleWoundedByInternalId != null)
        {
            m_BattleWoundedByInternalId.Clear();
            m_BattleWoundedByInternalId = null;
        }
    }
}
