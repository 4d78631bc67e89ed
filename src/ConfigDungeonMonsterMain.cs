/*
 * Loads the dungeon monster table into dictionaries by string ID and by internal id. Each row
 * holds a name, an image and combat figures for attack, defence, health, speed and rebound. Both
 * GetData overloads return null for an unknown key and before BuildDB, since they check for a null
 * dictionary first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class DungeonMonsterMainStaticInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "name")]
    public string Name;
    [Config(Name = "image")]
    public string Image;
    [Config(Name = "attack")]
    public int Attack;
    [Config(Name = "defence")]
    public int Defence;
    [Config(Name = "health")]
    public int Health;
    [Config(Name = "speed")]
    public int Speed;
    [Config(Name = "rebound")]
    public int Rebound;

    public string LocalName
    {
        get
        {
            // Name is used as a localization term, so the shown text follows the current language.
            return ScriptLocalization.Get(Name, true);
        }
    }
}

public class ConfigDungeonMonsterMain
{
    Dictionary<string, DungeonMonsterMainStaticInfo> datas;
    Dictionary<int, DungeonMonsterMainStaticInfo> dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<DungeonMonsterMainStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    public DungeonMonsterMainStaticInfo GetData(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }

        return null;
    }

    public DungeonMonsterMainStaticInfo GetData(string id)
    {
        if (datas != null && datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }
}
