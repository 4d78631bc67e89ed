/*
 * Parses the suit enhance table, in which each record has a required enhance level, a value and a
 * type string. It answers tier queries for the dragon knight bag or the lord bag. GetLessEqual
 * finds the highest tier whose requirement is at or below a level, and GetGreater finds the lowest
 * tier above it. Both scan every record and return null when none match.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ConfigEquipmentSuitEnhanceInfo
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;
    [ConfigAttribute(Name = "enhance_level_req")]
    public int enhanceLevelReq;
    [ConfigAttribute(Name = "enhance_value")]
    public float enhanceValue;
    [ConfigAttribute(Name = "type")]
    public string type;
}

public class ConfigEquipmentSuitEnhance
{
    private Dictionary<string, ConfigEquipmentSuitEnhanceInfo> datas;
    private Dictionary<int, ConfigEquipmentSuitEnhanceInfo> dicByUniqueId;

    public ConfigEquipmentSuitEnhance()
    {
    }

    private int SortByRequireNumber(ConfigEquipmentSuitMainInfo a, ConfigEquipmentSuitMainInfo b)
    {
        return a.numberRequired.CompareTo(b.numberRequired);              
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ConfigEquipmentSuitEnhanceInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    public ConfigEquipmentSuitEnhanceInfo GetData(int internalID)
    {
        // Throws KeyNotFoundException for an internal ID not in the table.
        return dicByUniqueId[internalID];
    }

    public ConfigEquipmentSuitEnhanceInfo GetLessEqual(int level, BagType bagType)
    {
        // Every bag type other than DragonKnight maps to "lord".
        string type = bagType == BagType.DragonKnight ? "dragon_knight" : "lord";
        ConfigEquipmentSuitEnhanceInfo result = null;
        foreach(var config in datas.Values)
        {
            if(config.type == type && config.enhanceLevelReq <= level)
            {
                //find a greater less equal value, so replace it
                if(result == null || result.enhanceLevelReq < config.enhanceLevelReq)
                {
                    // Example: with lord tiers at 5, 10 and 20, level 12 keeps 10 and level 3
                    // returns null.
                    result = config;
                }
            }
        }
        return result;
    }

    public ConfigEquipmentSuitEnhanceInfo GetGreater(int level, BagType bagType)
    {
        string type = bagType == BagType.DragonKnight ? "dragon_knight" : "lord";
        ConfigEquipmentSuitEnhanceInfo result = null;
        foreach (var config in datas.Values)
        {
            if (config.type == type && config.enhanceLevelReq > level)
            {
                // With the same tiers, level 12 returns 20, and level 20 or above returns null.
                if (result == null || result.enhanceLevelReq > config.enhanceLevelReq)
                {
                    result = config;
                }
            }
        }
        return result;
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
