/*
 * Holds the talent buff table. BuildDB passes it to ConfigParse, which fills one dictionary keyed
 * by the string ID column and one keyed by internal id. Each record gets its shown name through
 * localization and its icon path under a fixed texture folder. GetData by internal id returns null
 * when nothing is loaded, but GetData by string and both Contains overloads need BuildDB first.
 * Clear nulls both dictionaries.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using I2.Loc;

public class DragonKnightTalentBuffInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "name")]
    public string Name = string.Empty;
    [Config(Name = "icon")]
    public string Icon;
    [Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits Benefit;

    public string LocalName
    {
        get
        {
            return ScriptLocalization.Get(Name, true);
        }
    }

    public string IconPath
    {
        get
        {
            // Icon is appended as it stands; for example, icon "a" gives
            // Texture/DragonKnight/TalentIcons/a.
            return "Texture/DragonKnight/TalentIcons/" + Icon;
        }
    }
}

public class ConfigDragonKnightTalentBuff
{
    Dictionary<string, DragonKnightTalentBuffInfo> _datas;
    Dictionary<int, DragonKnightTalentBuffInfo> _dicByUniqueId;

    ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<DragonKnightTalentBuffInfo, string>(res as Hashtable, "ID", out _datas, out _dicByUniqueId);
    }

    public void Clear()
    {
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

    public bool Contains(int internalId)
    {
        return _dicByUniqueId.ContainsKey(internalId);
    }

    public bool Contains(string id)
    {
        return _datas.ContainsKey(id);
    }

	public DragonKnightTalentBuffInfo GetData(int internalId)
    {
        if (_dicByUniqueId != null && _dicByUniqueId.ContainsKey(internalId))
        {
            return _dicByUniqueId[internalId];
        }

        return null;
    }

	public DragonKnightTalentBuffInfo GetData(string id)
    {
        if (_datas.ContainsKey(id))
        {
            return _datas[id];
        }

        return null;
    }
}
