/*
 * Parses the suit group table and looks groups up by internal ID. Each group's name is a
 * localization term that LocalName resolves through I2 Localization on every read.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ConfigEquipmentSuitGroupInfo
{
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;
    [ConfigAttribute(Name = "name")]
    public string name;

    public string LocalName
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get(name, true);
        }
    }           
}

public class ConfigEquipmentSuitGroup
{
    private Dictionary<string, ConfigEquipmentSuitGroupInfo> datas;
    private Dictionary<int, ConfigEquipmentSuitGroupInfo> dicByUniqueId;

    public ConfigEquipmentSuitGroup()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<ConfigEquipmentSuitGroupInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    public ConfigEquipmentSuitGroupInfo GetData(int internalID)
    {
        // The indexer throws KeyNotFoundException for an unknown ID, and NullReferenceException
        // before BuildDB or after Clear.
        return dicByUniqueId[internalID];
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
