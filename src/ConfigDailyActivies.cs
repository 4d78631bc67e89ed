using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Daily activity tables: the activities that give points (daily_reward_type), the point chests
/// (daily_reward) and the reward factors by stronghold level (stronghold_level_ratio).
/// </summary>
public class ConfigDailyActivies
{
    private Dictionary<int, DailyActivyInfo> activies = new Dictionary<int, DailyActivyInfo>();
    private Dictionary<int, DailyActiveRewardInfo> rewards = new Dictionary<int, DailyActiveRewardInfo>();
    private Dictionary<int, DailyRewardFactor> factors = new Dictionary<int, DailyRewardFactor>();
    private List<DailyActivyInfo> activyList = new List<DailyActivyInfo>();
    private List<DailyActiveRewardInfo> rewardList = new List<DailyActiveRewardInfo>();

    public void BuildDB(object res)
    {
        new ConfigParse().Parse<DailyActivyInfo>(res as Hashtable, out activies);
        activyList = new List<DailyActivyInfo>(activies.Values);
        activyList.Sort((a, b) => a.internalId.CompareTo(b.internalId));
    }

    public void BuildRewardDB(object res)
    {
        Hashtable table = res as Hashtable;
        if (table == null)
        {
            D.error("The Config({0}) load error ; reward table is not a hashtable or not exsit", this.GetType());
            return;
        }
        new ConfigParse().Parse<DailyActiveRewardInfo>(table, out rewards);
        rewardList = new List<DailyActiveRewardInfo>(rewards.Values);
        rewardList.Sort((a, b) => a.RequrieScore != b.RequrieScore ? a.RequrieScore.CompareTo(b.RequrieScore) : a.internalId.CompareTo(b.internalId));
    }

    public void BuildRewardFactorDB(object res)
    {
        Hashtable table = res as Hashtable;
        if (table == null)
        {
            D.error("The Config({0}) load error ; factor table is not a hashtable or not exsit", this.GetType());
            return;
        }
        new ConfigParse().Parse<DailyRewardFactor>(table, out factors);
    }

    public DailyActivyInfo GetDailyActivyInfo(int internalId)
    {
        DailyActivyInfo info = null;
        activies.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// Every activity, by internal id.
    /// </summary>
    public List<DailyActivyInfo> GetTotalActivyInfos()
    {
        return activyList;
    }

    public DailyActiveRewardInfo GetDailyActiveRewardInfo(int internalId)
    {
        DailyActiveRewardInfo info = null;
        rewards.TryGetValue(internalId, out info);
        return info;
    }

    /// <summary>
    /// Every point chest, by required score ascending.
    /// </summary>
    public List<DailyActiveRewardInfo> GetTotalRewardList()
    {
        return rewardList;
    }

    /// <summary>
    /// The points of the last chest, which fill the bar.
    /// </summary>
    public int MaxPoint
    {
        get { return rewardList.Count > 0 ? rewardList[rewardList.Count - 1].RequrieScore : 0; }
    }

    /// <summary>
    /// The factor row of the player's stronghold level: the highest level not above it, or null.
    /// </summary>
    public DailyRewardFactor GetCurrentRewardFactor()
    {
        int strongholdLevel = PlayerData.inst.playerCityData.level;
        DailyRewardFactor result = null;
        foreach (DailyRewardFactor factor in factors.Values)
        {
            if (factor.Level <= strongholdLevel && (result == null || factor.Level > result.Level))
                result = factor;
        }
        return result;
    }
}
