/*
 * Holds the deserialized data of one war report and turns it into display pieces. WarReportContent
 * carries both leaders, their troop detail lists and the captured resources. Its Summarize methods
 * build resource icons and per-leader dictionaries keyed by name and lord level, and its
 * CalculateAll methods add up per-detail totals from TroopDetail. TroopLeader holds one side's
 * identity, dragon, legends and boosts; it can filter the shared legend list and build a sorted
 * boost list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class WarReport {
    public WarReportContent data = null;
}

[Serializable]
public class WarReportContent {
    /// <summary>
    /// Folder prefix for the resource icons built in SummarizeResourceReward.
    /// </summary>
    public const string iconpath = "Texture/BuildingConstruction/";
    public string k;
    public string x;
    public string y;
    public bool disastrous = false;
    public bool is_attacker = false;
    public int artifact = 0;
    public Dictionary<string, string> resources = null;
    public DragonXP dragon_attr = null;
    public string winner_uid;
    public TroopLeader attacker = null;
    public TroopLeader defender = null;
    /// <summary>
    /// 双方用到的议员信息.
    /// </summary>
    public List<System.Collections.Hashtable> legend = null;
    public List<TroopDetail> attacker_troop_detail = null;
    public List<TroopDetail> defender_troop_detail = null;

    public bool IsAttacker()
    {
        return is_attacker;
    }

    /// <summary>
    /// A disastrous report always counts as lost. Otherwise the result is whether winner_uid equals
    /// the uid of attacker when is_attacker is set, or of defender when it is not.
    /// </summary>
    public bool IsWinner()
    {
        if(disastrous)
        {
            return false;
        }
        TroopLeader adversary = null;
        if (IsAttacker())
        {
            adversary = attacker;
        }
        else
        {
            adversary = defender;
        }
        if (winner_uid == adversary.uid)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when the defender's name is exactly "monster".
    /// </summary>
    public bool TargetIsMonster()
    {
        return "monster" == defender.name;
    }

    /// <summary>
    /// 获取资源显示相关的信息。
    /// </summary>
    public void SummarizeResourceReward(ref List<IconData> res)
    {
        // Appends four entries to res in the order food, wood, ore, silver, each prefixed "+" when
        // IsWinner is true and "-" otherwise; with no resources at all every amount is 0, so a
        // loss shows "-0".
        IconData data = null;
        bool win = IsWinner();
        string prefix = "+";
        if (!win)
        {
            prefix = "-";
        }
        if (null == resources)
        {
            data = new IconData(iconpath + "food_icon", new string[1] { prefix + "0" });
            res.Add(data);
            data = new IconData(iconpath + "wood_icon", new string[1] { prefix + "0" });
            res.Add(data);
            data = new IconData(iconpath + "ore_icon", new string[1] { prefix + "0" });
            res.Add(data);
            data = new IconData(iconpath + "silver_icon", new string[1] { prefix + "0" });
            res.Add(data);
            return;
        }

        string food = "0";
        string count = "0";
        // TryGetValue sets food to null for a missing key, which shows as 0; a value that is
        // present must parse as an int and is shortened by Utils.FormatShortThousands.
        resources.TryGetValue("food", out food);
        if (null == food)
        {
          count = "0";
        }
        else
        {
          count = Utils.FormatShortThousands(int.Parse(food));
        }
        data = new IconData(iconpath + "food_icon", new string[1]{prefix + count});
        res.Add(data);

        resources.TryGetValue("wood", out food);
        if (null == food)
        {
          count = "0";
        }
        else
        {
          count = Utils.FormatShortThousands(int.Parse(food));
        }
        data = new IconData(iconpath + "wood_icon", new string[1] { prefix + count });
        res.Add(data);

        resources.TryGetValue("ore", out food);
        if (null == food)
        {
            count = "0";
        }
        else
        {
          count = Utils.FormatShortThousands(int.Parse(food));
        }
        data = new IconData(iconpath + "ore_icon", new string[1] { prefix + count });
        res.Add(data);

        resources.TryGetValue("silver", out food);
        if (null == food)
        {
          count = "0";
        }
        else
        {
          count = Utils.FormatShortThousands(int.Parse(food));
        }
        data = new IconData(iconpath + "silver_icon", new string[1] { prefix + count });
        res.Add(data);
    }
    /// <summary>
    /// 创建部队信息,可以根据不同的类型获取。
    /// </summary>
    /// <param name="tds">部队类型</param>
    public void SummarizeAllTroopDetail(List<TroopDetail> tds,ref Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail)
    {
        // A null list adds nothing. Each detail's soldiers go under its leader name, with " Lv."
        // and the level appended when lord_level is not 0, so "Knight" at level 12 becomes "Knight
        // Lv.12"; Dictionary.Add throws if two details produce the same key.
        if(null == tds)
        {
            return;
        }
        foreach (var item in tds)
        {
            Dictionary<string, List<SoldierInfo.Data>> temp = new Dictionary<string, List<SoldierInfo.Data>>();
            item.SummarizeTroopDetail(ref temp);
            string name = item.name;
            if (item.lord_level != 0)
            {
                name = name + " Lv." + item.lord_level;
            }
            allmytroopdetail.Add(name, temp);
        }
    }

    /// <summary>
    /// 获取所有英雄龙的相关信息。
    /// </summary>
    public void SummarizeAllDragonDetail(List<TroopDetail> tds, ref Dictionary<string, Hashtable> alldragondetail)
    {
        // Keys are built the same way as in SummarizeAllTroopDetail, so the same name looks up
        // both dictionaries.
        if (null == tds)
        {
            return;
        }
        foreach (var item in tds)
        {
            string name = item.name;
            if (item.lord_level != 0)
            {
                name = name + " Lv." + item.lord_level;
            }
            alldragondetail.Add(name, item.dragon);
        }
    }

    /// <summary>
    /// 获取所有历代议员的相关信息。
    /// </summary>
    /// <param name="tds">Tds.</param>
    public void SummarizeAllLegendDetail(List<TroopDetail> tds, ref Dictionary<string, List<Hashtable>> alllegenddetail)
    {
        // Maps each key to that detail's own legends list, not to a copy.
        if (null == tds)
        {
            return;
        }
        foreach (var item in tds)
        {
            string name = item.name;
            if (item.lord_level != 0)
            {
                name = name + " Lv." + item.lord_level;
            }
            alllegenddetail.Add( name , item.legends );
        }
    }

    public long CalculateAllTroop(List<TroopDetail> tds)
    {
        // Like the other CalculateAll methods, this needs a non-null list; an empty list gives 0.
        long total = 0;
        foreach (var item in tds)
        {
            total += item.CalculateTroop();
        }
        return total;
    }

    public long CalculateAllTroopSurvive(List<TroopDetail> tds)
    {
        long total = 0;
        foreach (var item in tds)
        {
            total += item.CalculateTroopSurvived();
        }
        return total;
    }

    public long CalculateAllTroopWound(List<TroopDetail> tds)
    {
        long total = 0;
        foreach (var item in tds)
        {
            total += item.CalculateTroopWounded();
        }
        return total;
    }

    public long CalculateAllTroopNotGood(List<TroopDetail> tds)
    {
        // Counts both the lost and the wounded troops of every detail.
        long total = 0;
        foreach (var item in tds)
        {
            total += item.CalculateTroopLost();
            total += item.CalculateTroopWounded();
        }
        return total;
    }

    public long CalculateAllTroopLost(List<TroopDetail> tds)
    {
        long total = 0;
        foreach (var item in tds)
        {
            total += item.CalculateTroopLost();
        }
        return total;
    }

    public long CalculateAllTroopKill(List<TroopDetail> tds)
    {
        long total = 0;
        foreach (var item in tds)
        {
            total += item.CalculateTroopKill();
        }
        return total;
    }

    public long CalculateAllPowerLost(List<TroopDetail> tds)
    {
        long total = 0;
        foreach (var item in tds)
        {
            total += item.CalculatePowerLost();
        }
        return total;
    }
}

[System.Serializable]
public class DragonXP
{
    public string lord_exp = null;
    public string dragon_exp = null;
    public string dark = null;
    public string light = null;
}

/// <summary>
/// 一方的领袖类。
/// </summary>
[System.Serializable]
public class TroopLeader
{
    public string k;
    public string x;
    public string y;
    public string uid;
    public string alliance_id;
    public string name;
    public string acronym;
    public string portrait;
    public string icon;
    public Hashtable dragon = null;
    public List<Hashtable> legends = null;
    public Dictionary<string, string> rewards = null;
    public Dictionary<string, string> boosts_detail = null;
    public int kingdom_coin = 0;
    public int world_id = 0;
    public int dragon_skill_aoe_killed;

    public string fullname 
    {
        get{
            // A set acronym gives "(ACR)Name" with no space between them; otherwise the bare name
            // is returned.
            if(acronym!=null)
                return "(" + acronym + ")" + name;
            return name;
        }
    }

    public string site 
    {
        get{
            return "K: " + k + " X: " + x +" Y: "+ y;
        }
    }

    public void SetLegend(List<System.Collections.Hashtable> _legends)
    {
        // A null input leaves legends as it was; otherwise legends is refilled with only the
        // entries whose "uid" value, as text, equals this leader's uid.
        if(null == _legends)
        {
            return;
        }
        if (null != legends)
        {
            legends.Clear();
        }
        else
        {
            legends = new List<Hashtable>();
        }
        foreach (var item in _legends)
        {
            if(item["uid"].ToString() == uid.ToString())
            {
                legends.Add(item);
            }
        }
    }

    /// <summary>
    /// 获取boosts_detail相关的信息。
    /// </summary>
    public void SummarizeBoostDetail(ref List<BoostInfo.Data> boostdetail)
    {
        // With no boosts_detail the list is left untouched; otherwise it is cleared and refilled.
        if (null == boosts_detail)
        {
            return;
        }
        boostdetail.Clear();
        foreach (var k in boosts_detail.Keys)
        {
            BoostInfo.Data info = new BoostInfo.Data();
            // Each short boost key becomes its long ID, which looks up the property definition
            // that supplies the name, priority and percent format.
            string binding = DB.DBManager.inst.DB_Local_Benefit.GetLongID(k);
            PropertyDefinition pd = ConfigManager.inst.DB_Properties[binding];
            if (null != pd)
            {
                info.name = pd.Name;
                // The boost amount is parsed as a float from its string.
                info.enhance = float.Parse(boosts_detail[k]);
                info.pri = pd.Priority;
                info.ispercent = pd.Format == PropertyDefinition.FormatType.Percent;

                boostdetail.Add(info);
            }
            else
            {
                Debug.LogWarning("wrong boost~~~ " + binding);
            }
        }
        // Sorted by pri in ascending order by subtracting the two values, so priority 1 comes
        // before 3.
        boostdetail.Sort((BoostInfo.Data b1, BoostInfo.Data b2) =>
        {
            return b1.pri - b2.pri;
	    });
    }
}
