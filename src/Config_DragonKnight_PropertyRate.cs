/*
 * Holds per-id rate rows with five float stats (attack, defence, health, mana, magic), which
 * ConfigParse loads into a string-id map and an internal-id map. BuildDB must run before any
 * lookup. Clear sets both maps to null, after which GetData(int) returns null, while Contains and
 * GetData(string) still need the maps and require another BuildDB.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DragonKnightPropertyRateStaticInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "attack")]
    public float Attack;

    [Config(Name = "defence")]
    public float Defence;

    [Config(Name = "health")]
    public float Health;

    [Config(Name = "mana")]
    public float Mana;

    [Config(Name = "magic")]
    public float Magic;
}

public class ConfigDragonKnightPropertyRate
{
    private Dictionary<string, DragonKnightPropertyRateStaticInfo> _datas;
    private Dictionary<int, DragonKnightPropertyRateStaticInfo> _dicByUniqueId;
    ConfigParse parse = new ConfigParse();

    /// <summary>
    /// 创建数据库
    /// </summary>
    /// <param name="res">资源.</param>
    public void BuildDB(object res)
    {
        // Rows are keyed by the ID column in _datas, with a second map by internal id.
        parse.Parse<DragonKnightPropertyRateStaticInfo, string>(res as Hashtable, "ID", out _datas, out _dicByUniqueId);
    }


    /// <summary>
    /// 清空数据
    /// </summary>
    public void Clear()
    {
        // Each map is nulled after clearing, and GetData(int) checks for that null state.
        if (_datas != null)
        {
            _datas.Clear();
            _datas = null;
        }

        if (_dicByUniqueId != null)
        {
            _dicByUniqueId.Clear();
            _dicByUniqueId = null;
        }
    }

    /// <summary>
    /// Dereferences the map directly, so it is valid only between BuildDB and Clear.
    /// </summary>
    public bool Contains(int internalId)
    {
        return _dicByUniqueId.ContainsKey(internalId);
    }

    public bool Contains(string id)
    {
        return _datas.ContainsKey(id);
    }

    public DragonKnightPropertyRateStaticInfo GetData(int internalId)
    {
        if (_dicByUniqueId != null && _dicByUniqueId.ContainsKey(internalId))
        {
            return _dicByUniqueId[internalId];
        }

        return null;
    }

    /// <summary>
    /// Returns null for an unknown id, but needs _datas to be present.
    /// </summary>
    public DragonKnightPropertyRateStaticInfo GetData(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }

        return null;
    }
}
