/*
 * Loads wish well purchase tiers sorted by Price ascending and maps a count of uses onto a tier by
 * list position, clamped to the first and last tiers. GetBoostValue takes a one-based count where
 * zero means no boost, while GetPriceValue takes a zero-based one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WishWellTimesData
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "price")]
    public int Price;
    [Config(Name = "boost")]
    public double Boost;
}

public class ConfigWishWellTimes
{
    private List<WishWellTimesData> m_WishWellTimesDataList;

    public void BuildDB(object result)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<WishWellTimesData>(result as System.Collections.Hashtable, out m_WishWellTimesDataList);
        m_WishWellTimesDataList.Sort(Compare);
    }

    private static int Compare(WishWellTimesData x, WishWellTimesData y)
    {
        return x.Price - y.Price;
    }

    private WishWellTimesData GetWishWellTimesDataByTimes(int times)
    {
        // e.g. with 3 tiers, times 5 returns the third and most expensive tier.
        times = Math.Min(Math.Max(1, times), m_WishWellTimesDataList.Count);
        return m_WishWellTimesDataList[times - 1];
    }

    public double GetBoostValue(int times)
    {
        // Zero returns 0 directly instead of being clamped up to the first tier's boost.
        if (times == 0)
            return 0;
        return GetWishWellTimesDataByTimes(times).Boost;
    }

    public int GetPriceValue(int times)
    {
        // times are based on zero.
        return GetWishWellTimesDataByTimes(times + 1).Price;
    }
}
