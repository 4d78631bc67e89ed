/*
 * Loads the dungeon chest table into two dictionaries, one by string ID and one by internal id,
 * and answers lookups from either. Both GetData overloads check for a null dictionary, so they
 * return null before BuildDB as well as for an unknown key. Clear empties the dictionaries but
 * keeps them.
 */
using System.Collections;
using System.Collections.Generic;

public class DungeonChestStaticInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "level")]
    public string Level;
    [Config(Name = "name")]
    public string Name;
    [Config(Name = "description")]
    public string Description;
    [Config(Name = "image")]
    public string Image;

    public string ImageFullPath
    {
        get
        {
            // The image name is appended to the chest prefab folder; for example, "a" becomes
            // Prefabs/Chest/a.
            return "Prefabs/Chest/" + Image;
        }
    }
}

public class ConfigDungeonChest
{
    Dictionary<string, DungeonChestStaticInfo> _datas;
    Dictionary<int, DungeonChestStaticInfo> _dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<DungeonChestStaticInfo, string>(res as Hashtable, "ID", out _datas, out _dicByUniqueId);
    }

    public DungeonChestStaticInfo GetData(int internalId)
    {
        if (_dicByUniqueId != null && _dicByUniqueId.ContainsKey(internalId))
        {
            return _dicByUniqueId[internalId];
        }

        return null;
    }

    public DungeonChestStaticInfo GetData(string id)
    {
        if (_datas != null && _datas.ContainsKey(id))
        {
            return _datas[id];
        }

        return null;
    }

    public void Clear()
    {
        if (_datas != null)
        {
            _datas.Clear();
        }

        if (_dicByUniqueId != null)
        {
            _dicByUniqueId.Clear();
        }
    }
}
