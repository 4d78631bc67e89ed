/*
 * Loads monster group rows into dictionaries by string ID and by internal id. Each row holds a
 * level, three monster id columns, a drop chest id and a random weight. Both GetData overloads
 * return null for an unknown key, and also before BuildDB, since they check for a null dictionary
 * first. Calling BuildDB again replaces both dictionaries through the out arguments.
 */
using System.Collections;
using System.Collections.Generic;

public class DungeonMonsterGroupStaticInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "level")]
    public int Level;
    [Config(Name = "monster_1")]
    public int MonsterID1;
    [Config(Name = "monster_2")]
    public int MonsterID2;
    [Config(Name = "monster_3")]
    public int MonsterID3;
    [Config(Name = "drop_chest")]
    public int DropChestId;
    [Config(Name = "weight")]
    public int RandomWeight;
}

public class ConfigDungeonMonsterGroup
{
    Dictionary<string, DungeonMonsterGroupStaticInfo> datas;
    Dictionary<int, DungeonMonsterGroupStaticInfo> dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<DungeonMonsterGroupStaticInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }

    public DungeonMonsterGroupStaticInfo GetData(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }

        return null;
    }

    public DungeonMonsterGroupStaticInfo GetData(string id)
    {
        if (datas != null && datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }
}
