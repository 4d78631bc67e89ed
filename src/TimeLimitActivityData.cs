/*
 * Round-based activity whose per-round targets and prizes come from the activity reward table,
 * keyed by the current round's sub-config id and the stronghold level. Rank prizes come from the
 * activity rank table. Decode also saves the activity start and end times under the player's uid
 * in local preferences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

public class TimeLimitActivityData : RoundActivityData
{
    public TimeLimitActivityData():base()
    {
    }

    /// <summary>
    /// Three thresholds, slots 1 to 3, for the current round at the effective stronghold level,
    /// which falls back to the city's level when the server sent none.
    /// </summary>
    public override List<int> CurrentRoundTargetScores
    {
        get
        {
            List<int> list = new List<int>();
            ActivityRewardInfo reward = ConfigManager.inst.DB_ActivityReward.GetCurrentStepReward(CurrentRound.ActivitySubConfigID, StrongholdLevel);
            AddList(list, reward.RequireScore_1);
            AddList(list, reward.RequireScore_2);
            AddList(list, reward.RequireScore_3);
            return list;
        }
    }
    public override void Decode(Hashtable source)
    {
        // Runs after the base decode so StartTime and EndTime hold the new values when they are
        // stored, followed by Save.
        base.Decode(source);
        PlayerPrefsEx.SetIntByUid("activity_gold_start_time", StartTime);
        PlayerPrefsEx.SetIntByUid("activity_gold_end_time", EndTime);
        PlayerPrefsEx.Save();
    }

    /// <summary>
    /// Item ids from the three reward slots of the same row as the targets.
    /// </summary>
    public override List<int> CurrentItems
    {
        get
        {
            List<int> list = new List<int>();
            ActivityRewardInfo reward = ConfigManager.inst.DB_ActivityReward.GetCurrentStepReward(CurrentRound.ActivitySubConfigID, StrongholdLevel);
            AddList(list, reward.ItemRewardID_1);
            AddList(list, reward.ItemRewardID_2);
            AddList(list, reward.ItemRewardID_3);
            return list;
        }
    }

    /// <summary>
    /// Maps each of those three item ids to its amount through AddDict.
    /// </summary>
    public override Dictionary<int, int> CurrentRoundRewardItems
    {
        get
        {
            Dictionary<int, int> list = new Dictionary<int, int>();
            ActivityRewardInfo reward = ConfigManager.inst.DB_ActivityReward.GetCurrentStepReward(CurrentRound.ActivitySubConfigID, StrongholdLevel);
            AddDict(list, reward.ItemRewardID_1, reward.ItemRewardValue_1);
            AddDict(list, reward.ItemRewardID_2, reward.ItemRewardValue_2);
            AddDict(list, reward.ItemRewardID_3, reward.ItemRewardValue_3);
            return list;
        }
    }

    /// <summary>
    /// Sub-activity id 0 with rank 1 picks the overall first-place prize instead of the current
    /// round's.
    /// </summary>
    public override List<int> TotalRankTopOneItems
    {
        get { 
            return GetRankItems(0, 1);
        }
    }

    public override Dictionary<int, int> TotalRankTopOneRewardItems
    {
        get {
            return GetRankRewardItems(0, 1);
        }
    }

    /// <summary>
    /// Reads the six item slots of the rank-reward row for the given sub-activity and rank;
    /// GetRankRewardItems reads the same row with amounts.
    /// </summary>
    public override List<int> GetRankItems(int subActivityId,int rank)
    {
        List<int> list = new List<int>();
        ActivityRankRewardInfo rewardInfo = ConfigManager.inst.DB_ActivityRankReward.GetRewardInfo(subActivityId, rank);
        AddList(list, rewardInfo.ItemRewardID_1);
        AddList(list, rewardInfo.ItemRewardID_2);
        AddList(list, rewardInfo.ItemRewardID_3);
        AddList(list, rewardInfo.ItemRewardID_4);
        AddList(list, rewardInfo.ItemRewardID_5);
        AddList(list, rewardInfo.ItemRewardID_6);
        return list;
    }

    public override Dictionary<int, int> GetRankRewardItems(int subActivityId, int rank)
    {
        Dictionary<int, int> list = new Dictionary<int, int>();
        ActivityRankRewardInfo rewardInfo = ConfigManager.inst.DB_ActivityRankReward.GetRewardInfo(subActivityId, rank);
        AddDict(list, rewardInfo.ItemRewardID_1, rewardInfo.ItemRewardValue_1);
        AddDict(list, rewardInfo.ItemRewardID_2, rewardInfo.ItemRewardValue_2);
        AddDict(list, rewardInfo.ItemRewardID_3, rewardInfo.ItemRewardValue_3);
        AddDict(list, rewardInfo.ItemRewardID_4, rewardInfo.ItemRewardValue_4);
        AddDict(list, rewardInfo.ItemRewardID_5, rewardInfo.ItemRewardValue_5);
        AddDict(list, rewardInfo.ItemRewardID_6, rewardInfo.ItemRewardValue_6);
        return list;
    }

    public override ActivityType Type
    {
        get{ return ActivityType.TimeLimit;}
    }
}
