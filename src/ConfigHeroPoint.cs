/*
 * Loads hero level rows through ConfigParse into a dictionary keyed by level text and one keyed by
 * internal id, then answers lookups and turns total experience into a level. LevelForXP reads rows
 * "2" up to MaxLevel, so it expects levels numbered from 1 with no gaps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigHeroPoint
{
    private Dictionary<int, HeroPointData> dicByHeroLevel;
    private Dictionary<string, HeroPointData> datas;

    private ConfigParse parse = new ConfigParse();

    public int MaxLevel
    {
        get
        {
            // This is the row count, so it equals the top level only while levels run 1..N with no
            // gaps.
            return datas.Count;
        }
    }

    public void BuildDB(object res)
    {
        parse.Parse<HeroPointData, string>(res as Hashtable, "_level", out datas, out dicByHeroLevel);
    }

    public void Clear()
    {

        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }


        if (dicByHeroLevel != null)
        {
            dicByHeroLevel.Clear();
            dicByHeroLevel = null;
        }
    }

    public HeroPointData GetHeroPointData(int internalId)
    {
        if (dicByHeroLevel != null && dicByHeroLevel.ContainsKey(internalId))
        {
            return dicByHeroLevel[internalId];
        }

        return null;
    }

    public HeroPointData GetHeroPointData(string id)
    {
        if (datas == null)
            return null;
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }

    public HeroPointData this[int level]
    {
        get
        {
            if(datas.ContainsKey(level.ToString()))
            {
                return datas[level.ToString()];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Returns the highest level whose total_experience is at most xp. For example, if level 2
    /// needs 100 and level 3 needs 250, xp 150 passes level 2, stops at level 3 and returns 2. Xp
    /// below level 2 gives 1, and xp past the last row gives MaxLevel.
    /// </summary>
    public int LevelForXP(int xp)
    {
        int ret = 1;
        for (; ret < MaxLevel; ++ret)
        {
            if (xp < datas[(ret + 1).ToString()].ExperienceRequired)
            {
                break;
            }
        }

        return ret;
    }
}
