/*
 * Loads the rank-reward table into two maps and into a list ordered by the number after the
 * "activity_rank_reward_" prefix of each ID, then answers queries from that list. BuildDB must run
 * before GetRankRewardList or GetFirstRankRewardInfo is used, since both read the same
 * rankRewardList.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ConfigFallenKnightRankReward
{
    /// <summary>
    /// Values are cast to int and compared with each entry's Type field, so AllianceRank matches 0
    /// and IndividualRank matches 1.
    /// </summary>
    public enum RankType
    {
        AllianceRank = 0,
        IndividualRank
    }

    private Dictionary<string, FallenKnightRankRewardInfo> datas;
    private Dictionary<int, FallenKnightRankRewardInfo> dicByUniqueId;
    private List<FallenKnightRankRewardInfo> rankRewardList = new List<FallenKnightRankRewardInfo>();

    public ConfigFallenKnightRankReward()
    {
    }

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FallenKnightRankRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        // Writes the whole raw table as JSON to the Unity log on every build.
        Debug.Log(Utils.Object2Json(res));

        foreach (var item in datas.Values)
        {
            if (null == item)
                continue;
            if (string.IsNullOrEmpty(item.ID))
                continue;
            rankRewardList.Add(item);
        }

        // The sort is numeric, not by string, so "activity_rank_reward_2" comes before
        // "activity_rank_reward_10".
        rankRewardList.Sort(new Comparison<FallenKnightRankRewardInfo>(SortByID));

    }

    public List<FallenKnightRankRewardInfo> GetRankRewardList()
    {
        return rankRewardList;
    }

    /// <summary>
    /// Returns the entry with the lowest ID number whose Type matches, or null when none matches or
    /// the list is empty.
    /// </summary>
    public FallenKnightRankRewardInfo GetFirstRankRewardInfo(RankType type)
    {

        for (int i = 0; i < rankRewardList.Count; i++)
        {
            if (rankRewardList[i].Type == (int)type)
            {
                return rankRewardList[i];
            }
        }
        return null;
    }

    public int SortByID(FallenKnightRankRewardInfo a, FallenKnightRankRewardInfo b)
    {
        return GetRankRewardInfoId(a.ID).CompareTo(GetRankRewardInfoId(b.ID));
    }

    private int GetRankRewardInfoId(string id)
    {
        // Strips the prefix and parses the rest; if the remainder is not an integer, int.Parse
        // throws, and that aborts the sort in BuildDB.
        return int.Parse(id.Replace("activity_rank_reward_", string.Empty));
    }
}
