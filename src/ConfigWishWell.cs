/*
 * Loads wish well rows and keeps them in one list sorted by Level ascending, so a level is looked
 * up by list position rather than by matching the Level field. Out-of-range levels are clamped to
 * the first or last row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WishWellData
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "level")]
    public int Level;
    [Config(Name = "wood")]
    public int Wood;
    [Config(Name = "food")]
    public int Food;
    [Config(Name = "ore")]
    public int Ore;
    [Config(Name = "silver")]
    public int Silver;
    [Config(Name = "steel")]
    public int Steel;
    [Config(Name = "free_gem")]
    public int FreeGem;
    [Config(Name = "critical_2")]
    public double Critical2;
    [Config(Name = "critical_5")]
    public double Critical5;
    [Config(Name = "critical_10")]
    public double Critical10;
}

public class ConfigWishWell
{
    private List<WishWellData> m_WishWellDataList;

    public void BuildDB(object result)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<WishWellData>(result as System.Collections.Hashtable, out m_WishWellDataList);
        m_WishWellDataList.Sort(Compare);
    }

    private static int Compare(WishWellData x, WishWellData y)
    {
        return x.Level - y.Level ;
    }

    public WishWellData GetWishWellDataByLevel(int level)
    {
        // Clamps to 1..Count; e.g. with 5 rows, level 0 gives the first row and level 9 the fifth.
        // With no rows the index becomes -1 and the list indexer throws.
        level = Math.Min(Math.Max(1, level), m_WishWellDataList.Count);
        return m_WishWellDataList[level - 1];
    }

    public int GetLevelCount()
    {
        return m_WishWellDataList.Count;
    }
}
