/*
 * Describes king skills and indexes them. ConfigParse reads KingSkillInfo rows into maps keyed by
 * string ID and by internal id, and BuildDB also copies them into a list sorted by the Name key,
 * which GetByType and GetAll read. The derived properties classify a skill purely by its SkillType
 * string, matched against the KingSkillType constants. Any other type counts as neither
 * single-cast nor harmful and meets no tile condition.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// String values expected in KingSkillInfo.SkillType; the switches below compare against them.
/// </summary>
public class KingSkillType
{
    //补给建设
    public const string AfterWarTrainning = "after_war_training";
    //赚金币
    public const string GetGold = "get_gold";
    //强迁
    public const string ForceTeleport = "force_teleport";
    //禁行
    public const string SendTroopForbidden = "send_troop_forbidden";
    //战事定位
    public const string FindTarget = "find_target";
}

public class KingSkillInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "skill_type")]
    public string SkillType;

    [Config(Name = "kingdom_buff_id")]
    public int KingdomBuffId;

    [Config(Name = "cost")]
    public int Cost;

    [Config(Name = "cd")]
    public int CD;

    [Config(Name = "max_use")]
    public int MaxUse;

    [Config(Name = "auto_open_type")]
    public string AutoOpenType;

    [Config(Name = "skill_param_1")]
    public float SkillParam1;

    [Config(Name = "skill_param_2")]
    public float SkillParam2;

    [Config(Name = "name")]
    public string Name;

    [Config(Name = "description")]
    public string Description;

    [Config(Name = "icon")]
    public string Icon;

    public string Loc_Name
    {
        get {
            return ScriptLocalization.Get(Name, true);
        }
    }

    public string  Loc_Desc
    {
        get {
            return ScriptLocalization.Get(Description, true);
        }
    }

    public string ImagePath
    {
        get
        {
            return "Texture/KingdomSkillIcons/" + this.Icon;
        }
    }

    /// <summary>
    /// True only for force_teleport and send_troop_forbidden; IsHarmful below tests the same two
    /// types.
    /// </summary>
    public bool IsSingleCast
    {
        get
        {
            switch(this.SkillType)
            {
                case KingSkillType.ForceTeleport:
                case KingSkillType.SendTroopForbidden:
                    return true;
                default:
                    return false;
            }
        }
    }

    public bool IsHarmful
    {
        get
        {
            switch (this.SkillType)
            {
                case KingSkillType.ForceTeleport:
                case KingSkillType.SendTroopForbidden:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Both targeted skill types need a City tile; every other type returns false whatever the tile
    /// is.
    /// </summary>
    public bool MeetCondition(TileData tileData)
    {
        switch (this.SkillType)
        {
            case KingSkillType.ForceTeleport:
                return tileData.TileType == TileType.City;
            case KingSkillType.SendTroopForbidden:
                return tileData.TileType == TileType.City;
            default:
                return false;
        }
    }
}

public class ConfigKingSkill
{
    private Dictionary<string, KingSkillInfo> _datas;
    private Dictionary<int, KingSkillInfo> _dicByUniqueId;
    private List<KingSkillInfo> _allSkillInfo;
    private ConfigParse parse = new ConfigParse();

    public ConfigKingSkill()
    {
    }

    /// <summary>
    /// Sorts by the raw Name key with string.CompareTo, which is culture-sensitive, and not by
    /// localized text. That order fixes both the sequence of GetAll and which skill GetByType finds
    /// first.
    /// </summary>
    public void BuildDB(object res)
    {
        parse.Parse<KingSkillInfo, string>(res as Hashtable, "ID", out _datas, out _dicByUniqueId);
        _allSkillInfo = new List<KingSkillInfo>();
        foreach(KeyValuePair<string,KingSkillInfo> pair in _datas)
        {
            _allSkillInfo.Add(pair.Value);
        }
        _allSkillInfo.Sort((KingSkillInfo x, KingSkillInfo y) =>
        {
            return x.Name.CompareTo(y.Name);
        });
    }

    public void Clear()
    {
        if(_datas != null)
        {
            _datas.Clear();
            _datas = null;
        }
        if(_dicByUniqueId != null)
        {
            _dicByUniqueId.Clear();
            _dicByUniqueId = null;
        }
        if(_allSkillInfo != null)
        {
            _allSkillInfo.Clear();
            _allSkillInfo = null;
        }
    }

    public KingSkillInfo GetById(int skillId)
    {
        if (_dicByUniqueId.ContainsKey(skillId))
        {
            return _dicByUniqueId[skillId];
        }
        return null;
    }

    /// <summary>
    /// TryGetValue leaves info null when the id is missing.
    /// </summary>
    public KingSkillInfo Get(string id)
    {
        KingSkillInfo info = null;
        _datas.TryGetValue(id, out info);
        return info;
    }

    /// <summary>
    /// Returns the first skill of the type in Name order, or null if none has it.
    /// </summary>
    public KingSkillInfo GetByType(string type)
    {
        return _allSkillInfo.Find((KingSkillInfo p) => {
            return p.SkillType == type;
        });
    }

    /// <summary>
    /// Hands out the internal list itself, so changes made by the caller alter what later calls
    /// see; it is null after Clear.
    /// </summary>
    public List<KingSkillInfo> GetAll()
    {
        return _allSkillInfo;
    }
}
