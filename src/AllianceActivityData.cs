/*
 * Specializes the round-based activity for alliances, keying reward and target lookups by the
 * current round's sub-config id together with the alliance level that Decode reads after the
 * shared round fields. Each reward getter queries the config table afresh on every access, so it
 * reflects whatever Decode last stored and needs a current round to exist. Per-round tiers come
 * from the step-reward table, while rank prizes come from the rank-reward table. The activity-wide
 * total ranking uses sub-activity id 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;

public class AllianceActivityData : RoundActivityData
{
    /// <summary>
    /// Alliance level used to pick the reward tier; it stays 1 until a decode supplies
    /// "alliance_level".
    /// </summary>
    int _level = 1;
    public AllianceActivityData()
    {
    }
    public int AllianceLevel
    {
        get { return _level; }
    }

    /// <summary>
    /// Lists the three tier thresholds, in slot order 1, 2, 3, from the step reward row matching
    /// the current round and alliance level.
    /// </summary>
    public override List<int> CurrentRoundTargetScores
    {
        get
        {
            List<int> list = new List<int>();
            AllianceActivityReward reward = ConfigManager.inst.DB_AllianceActivityReward.GetCurrentStepReward(CurrentRound.ActivitySubConfigID, _level);
            AddList(list, reward.RequireScore1_1);
            AddList(list, reward.RequireScore2_1);
            AddList(list, reward.RequireScore3_1);
            return list;
        }
    }
    public override void Decode(Hashtable source)
    {
        if (source == null)
            return;
        // The base decode runs first so the rounds and times are in place, and the alliance level
        // is then layered on top.
        base.Decode(source);
        DatabaseTools.UpdateData(source, "alliance_level", ref _level);
    }

    /// <summary>
    /// Collects item ids from all fifteen slots tier by tier (1_1 to 1_5, then the 2_x slots, then
    /// the 3_x slots), each passed through AddList.
    /// </summary>
    public override List<int> CurrentItems
    {
        get {
            List<int> list = new List<int>();
            AllianceActivityReward reward = ConfigManager.inst.DB_AllianceActivityReward.GetCurrentStepReward(CurrentRound.ActivitySubConfigID, _level);
            AddList(list, reward.ItemRewardID1_1);
            AddList(list, reward.ItemRewardID1_2);
            AddList(list, reward.ItemRewardID1_3);
            AddList(list, reward.ItemRewardID1_4);
            AddList(list, reward.ItemRewardID1_5);
            AddList(list, reward.ItemRewardID2_1);
            AddList(list, reward.ItemRewardID2_2);
            AddList(list, reward.ItemRewardID2_3);
            AddList(list, reward.ItemRewardID2_4);
            AddList(list, reward.ItemRewardID2_5);
            AddList(list, reward.ItemRewardID3_1);
            AddList(list, reward.ItemRewardID3_2);
            AddList(list, reward.ItemRewardID3_3);
            AddList(list, reward.ItemRewardID3_4);
            AddList(list, reward.ItemRewardID3_5);
            return list;
        }
    }

    /// <summary>
    /// Pairs each of the same fifteen item ids with its amount through AddDict, giving an item-id
    /// to count map for the current round and alliance level.
    /// </summary>
    public virtual Dictionary<int, int> CurrentRoundRewardItems
    {
        get {
            Dictionary<int, int> list = new Dictionary<int, int>();
            AllianceActivityReward reward = ConfigManager.inst.DB_AllianceActivityReward.GetCurrentStepReward(CurrentRound.ActivitySubConfigID, _level);
            AddDict(list, reward.ItemRewardID1_1, reward.ItemRewardValue1_1);
            AddDict(list, reward.ItemRewardID1_2, reward.ItemRewardValue1_2);
            AddDict(list, reward.ItemRewardID1_3, reward.ItemRewardValue1_3);
            AddDict(list, reward.ItemRewardID1_4, reward.ItemRewardValue1_4);
            AddDict(list, reward.ItemRewardID1_5, reward.ItemRewardValue1_5);
            AddDict(list, reward.ItemRewardID2_1, reward.ItemRewardValue2_1);
            AddDict(list, reward.ItemRewardID2_2, reward.ItemRewardValue2_2);
            AddDict(list, reward.ItemRewardID2_3, reward.ItemRewardValue2_3);
            AddDict(list, reward.ItemRewardID2_4, reward.ItemRewardValue2_4);
            AddDict(list, reward.ItemRewardID2_5, reward.ItemRewardValue2_5);
            AddDict(list, reward.ItemRewardID3_1, reward.ItemRewardValue3_1);
            AddDict(list, reward.ItemRewardID3_2, reward.ItemRewardValue3_2);
            AddDict(list, reward.ItemRewardID3_3, reward.ItemRewardValue3_3);
            AddDict(list, reward.ItemRewardID3_4, reward.ItemRewardValue3_4);
            AddDict(list, reward.ItemRewardID3_5, reward.ItemRewardValue3_5);
            return list;
        }
    }

    /// <summary>
    /// Sub-activity id 0 with rank 1 selects the first-place prize of the overall ranking rather
    /// than that of a single round.
    /// </summary>
    public override List<int> TotalRankTopOneItems
    {
        get
        {
            return GetRankItems(0, 1);
        }
    }

    public override Dictionary<int, int> TotalRankTopOneRewardItems
    {
        get
        {
            return GetRankRewardItems(0, 1);
        }
    }

    /// <summary>
    /// Reads the six item slots of the rank-reward row for the given sub-activity and rank.
    /// </summary>
    public override List<int> GetRankItems(int subActivityId, int rank)
    {
        List<int> list = new List<int>();
        AllianceActivityRankRewardInfo rewardInfo = ConfigManager.inst.DB_AllianceActivityRankReward.GetRewardInfo(subActivityId, rank);
        AddList(list, rewardInfo.ItemRewardID_1);
        AddList(list, rewardInfo.ItemRewardID_2);
        AddList(list, rewardInfo.ItemRewardID_3);
        AddList(list, rewardInfo.ItemRewardID_4);
        AddList(list, rewardInfo.ItemRewardID_5);
        AddList(list, rewardInfo.ItemRewardID_6);
        return list;
    }

    /// <summary>
    /// Uses the same row as GetRankItems, but maps each of the six item ids to its amount.
    /// </summary>
    public override Dictionary<int, int> GetRankRewardItems(int subActivityId, int rank)
    {
        Dictionary<int, int> list = new Dictionary<int, int>();
        AllianceActivityRankRewardInfo rewardInfo = ConfigManager.inst.DB_AllianceActivityRankReward.GetRewardInfo(subActivityId, rank);
        AddDict(list, rewardInfo.ItemRewardID_1, rewardInfo.ItemRewardValue_1);
        AddDict(list, rewardInfo.ItemRewardID_2, rewardInfo.ItemRewardValue_2);
        AddDict(list, rewardInfo.ItemRewardID_3, rewardInfo.ItemRewardValue_3);
        AddDict(list, rewardInfo.ItemRewardID_4, rewardInfo.ItemRewardValue_4);
        AddDict(list, rewardInfo.ItemRewardID_5, rewardInfo.ItemRewardValue_5);
        AddDict(list, rewardInfo.ItemRewardID_6, rewardInfo.ItemRewardValue_6);
        return list;
    }

    /// <summary>
    /// Returns one description per requirement row configured for the current round's sub-config,
    /// in the order the table returns them.
    /// </summary>
    public override List<string> GetRequirementDesc()
    {
        List<string> descList = new List<string>();
        List<AllianceActivityRequirementInfo> infos = ConfigManager.inst.DB_AllianceActivityRequirement.GetCurrentRequirementInfo(CurrentRound.ActivitySubConfigID);
        for (int i = 0; i < infos.Count; ++i)
        {
            descList.Add(infos[i].Description);
        }
        return descList;
    }

    public override ActivityType Type
    {
        get { 
            return ActivityType.AllianceActivity;
        }
    }
}
