/*
 * Parses the scroll chip config table, keyed by its "ID" column, then builds a third map from each
 * record's itemID to the record; Clear empties and drops all three maps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigEquipmentScrollChip
{
    private Dictionary<string, ConfigEquipmentScrollChipInfo> datas;
    private Dictionary<int, ConfigEquipmentScrollChipInfo> dicByUniqueId;
    private Dictionary<int, ConfigEquipmentScrollChipInfo> dicByItemId;
    ConfigParse parse = new ConfigParse();

    public ConfigEquipmentScrollChip()
    {
    }

    public void BuildDB(object res)
    {
        parse.Parse<ConfigEquipmentScrollChipInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        dicByItemId = new Dictionary<int, ConfigEquipmentScrollChipInfo>();
        foreach (var item in dicByUniqueId)
        {
            // Dictionary.Add throws ArgumentException when two records share an itemID, so item
            // IDs in the table must be unique.
            dicByItemId.Add(item.Value.itemID, item.Value);
        }
    }

    public ConfigEquipmentScrollChipInfo GetDataByItemID(int itemID)
    {
        // The indexer throws KeyNotFoundException for an item ID not in the table.
        return dicByItemId[itemID];
    }

    public void Clear()
    {
        if(datas != null)
        {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }

        if(dicByItemId != null)
        {
            dicByItemId.Clear();
            dicByItemId = null;
        }
    }
}
