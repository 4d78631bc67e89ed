using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Alliance boss rank reward table: one row per rank, listed by rank ascending.
/// </summary>
public class ConfigAllianceBossRankReward
{
    private Dictionary<int, AllianceBossRankRewardInfo> datas;
    private List<AllianceBossRankRewardInfo> sortedList = new List<AllianceBossRankRewardInfo>();
    private ConfigParse parse = new ConfigParse();

    public void BuildDB(object res)
    {
        parse.Parse<AllianceBossRankRewardInfo>(res as Hashtable, out datas);
        sortedList = new List<AllianceBossRankRewardInfo>(datas.Values);
        sortedList.Sort((a, b) => a.rank != b.rank ? a.rank.CompareTo(b.rank) : a.internalId.CompareTo(b.internalId));
    }

    public List<AllianceBossRankRewardInfo> GetAllianceBossRankRewardInfoList()
    {
        return sortedList;
    }

    /// <summary>
    /// The row of the rank, or null when no row has it.
    /// </summary>
    public AllianceBossRankRewardInfo Get(string rank)
    {
        for (int i = 0; i < sortedList.Count; i++)
        {
            if (sortedList[i].rank.ToString() == rank)
                return sortedList[i];
        }
        return null;
    }
}
