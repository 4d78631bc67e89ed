/*
 * Loads legend level thresholds and converts accumulated XP into a level. BuildDB parses rows into
 * two maps, then rebuilds pointList from them sorted by totalXP, ascending. GetLegendLevelByXP and
 * the two max getters rely on that order and on the list being non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class LegendPointInfo
{
    public int internalId;
    
    [Config(Name = "id")]
    public string ID;

    [Config(Name = "legend_level")]
    public int legendLevel;

    [Config(Name = "total_xp")]
    public int totalXP;

    [Config(Name = "power")]
    public int power;

    [Config(Name = "skill_points")]
    public int skillPoints;
}

public class ConfigLegendPoint
{
    Dictionary<string, LegendPointInfo> datas;
    Dictionary<int, LegendPointInfo> dicByUniqueId;
    List<LegendPointInfo> pointList;
    ConfigParse parse = new ConfigParse();

    public ConfigLegendPoint()
    {
    }

    public void BuildDB(object res)
    {
        parse.Parse<LegendPointInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        this.pointList = new List<LegendPointInfo>();
        var enumerator = this.dicByUniqueId.GetEnumerator();
        while (enumerator.MoveNext())
        {
            this.pointList.Add(enumerator.Current.Value);
        }
        this.pointList.Sort(Compare);
    }

    //all config must in order;
    static int Compare(LegendPointInfo a, LegendPointInfo b)
    {
        // Sorts ascending by totalXP, using the sign of the difference as the order.
        return a.totalXP - b.totalXP;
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

	//功能:在封顶之前传进来xp,返回这个xp对应的等级和下一级所需要的XP
	//参数:xp-当前的XP/nextXp-下一级所需的XP
    public int GetLegendLevelByXP(long xp, out int nextXp)
    {
        // Starts from the last entry's level and XP, which stand when xp reaches or passes every
        // threshold.
        int legendLevel = this.GetLegendMaxLevel();
        nextXp = this.GetLegenMaxPoint();
        int count = this.pointList.Count;
        for (int i = 0; i < count; i++)
        {
            LegendPointInfo info = this.pointList[i];
            // The first threshold above xp decides. With totals 0, 100 and 250 for levels 1, 2 and
            // 3, xp 120 stops at 250 and returns level 2 with nextXp 250. xp 300 finds no
            // threshold and keeps level 3 and 250.
            if (xp < info.totalXP)
            {
                legendLevel = info.legendLevel - 1;
                nextXp = info.totalXP;
                break;
            }
        }
        return legendLevel;
    }

    /// <summary>
    /// Reads the last entry after sorting, which is the highest threshold; an empty list throws
    /// here.
    /// </summary>
    public int GetLegendMaxLevel()
    {
        return this.pointList[this.pointList.Count - 1].legendLevel;
    }

    public int GetLegenMaxPoint()
    {
        return this.pointList[this.pointList.Count - 1].totalXP;
    }

    public LegendPointInfo GetLegendPointInfo(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public LegendPointInfo GetLegendPointInfo(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }
}
