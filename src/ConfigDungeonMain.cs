/*
 * Loads the dungeon level table, which gives each level a room background, into dictionaries by
 * string ID and by internal id. Both Get overloads check for a null dictionary first, so they
 * return null before BuildDB and for unknown keys. Clear empties both dictionaries without nulling
 * them.
 */
using System.Collections;
using System.Collections.Generic;

public class DungeonMainStaticInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "level")]
    public int Level;
    [Config(Name = "room_background")]
    public string RoomBackground;
    public string RoomBackgroundPath
    {
        get
        {
            // The background name is appended to the room prefab folder; for example, "a" becomes
            // Prefab/DragonKnight/Objects/Room/a.
            return "Prefab/DragonKnight/Objects/Room/" + RoomBackground;
        }
    }
}

public class ConfigDungeonMain
{
    Dictionary<string, DungeonMainStaticInfo> _datas;
    Dictionary<int, DungeonMainStaticInfo> _dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<DungeonMainStaticInfo, string>(res as Hashtable, "ID", out _datas, out _dicByUniqueId);
    }

    public DungeonMainStaticInfo Get(int internalId)
    {
        if (_dicByUniqueId != null && _dicByUniqueId.ContainsKey(internalId))
        {
            return _dicByUniqueId[internalId];
        }

        return null;
    }

    public DungeonMainStaticInfo Get(string id)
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
