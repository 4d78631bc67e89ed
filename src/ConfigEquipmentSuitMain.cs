/*
 * Parses suit records, each holding a suit group ID, a required count and a Benefits block, and
 * groups them by suit group. BuildDB fills equipmentSuitEffectMap with each group's records sorted
 * by ascending numberRequired. GetEquipmentSuitEffectMap therefore returns a group's steps in
 * order, or null for an unknown group.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ConfigEquipmentSuitMainInfo
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;
    [ConfigAttribute(Name = "suit_group_id")]
    public int suitGroupId;
    [ConfigAttribute(Name = "number_req")]
    public int numberRequired;
    /// <summary>
    /// Benefits is built by its own custom parser instead of being read as a plain column value.
    /// </summary>
    [ConfigAttribute(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits benefits;
}

public class ConfigEquipmentSuitMain
{
    private Dictionary<string, ConfigEquipmentSuitMainInfo> datas;
    private Dictionary<int, ConfigEquipmentSuitMainInfo> dicByUniqueId;
    private Dictionary<int, List<ConfigEquipmentSuitMainInfo>> equipmentSuitEffectMap = new Dictionary<int, List<ConfigEquipmentSuitMainInfo>>();
            
    public ConfigEquipmentSuitMain()
    {
    }

    private int SortByRequireNumber(ConfigEquipmentSuitMainInfo a, ConfigEquipmentSuitMainInfo b)
    {
        return a.numberRequired.CompareTo(b.numberRequired);              
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ConfigEquipmentSuitMainInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        foreach (var element in dicByUniqueId)
        {
            if (!equipmentSuitEffectMap.ContainsKey(element.Value.suitGroupId))
            {
                equipmentSuitEffectMap.Add(element.Value.suitGroupId, new List<ConfigEquipmentSuitMainInfo>());
            }
            equipmentSuitEffectMap[element.Value.suitGroupId].Add(element.Value);
        }
        foreach(var list in equipmentSuitEffectMap.Values)
        {
            // Example: a group whose records require 4, 2 and 6 ends up ordered 2, 4, 6.
            list.Sort(SortByRequireNumber);
        }
    }

    public ConfigEquipmentSuitMainInfo GetData(int internalID)
    {
        return dicByUniqueId[internalID];
    }

    public List<ConfigEquipmentSuitMainInfo> GetEquipmentSuitEffectMap(int equipmentSuitGroupId)
    {
        if (equipmentSuitEffectMap.ContainsKey(equipmentSuitGroupId))
        {
            // The stored list itself is returned, so a caller that sorts or edits it changes the
            // map.
            return equipmentSuitEffectMap[equipmentSuitGroupId];
        }
        return null;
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
