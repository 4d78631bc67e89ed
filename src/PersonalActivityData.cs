/*
 * Holds a player's personal activity standing, where Decode stores score and rank and marks the
 * data as no longer empty. Milestones are stronghold levels read from the personal reward table,
 * and Progress maps the city's current stronghold level onto them for a progress bar. The rank-one
 * prize and the requirement texts come from their own tables. Milestone lists are rebuilt from
 * config on every access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UnityEngine;
using I2.Loc;

public class PersonalActivityData : ActivityBaseData ,IRankUIRewardData
{
    public PersonalActivityData()
    {
    }
    int _currentScore = 0;
    int _currentRank = 0;
    /// <summary>
    /// Stays true until a Decode with a non-null table runs.
    /// </summary>
    bool _empty = true;
    
    public int CurrentRank
    {
        get { return _currentRank; }
    }

    public int CurrentRoundScore
    {
        get { return _currentScore; }
    }

    public bool IsEmpty()
    {
        return _empty;
    } 
    /// <summary>
    /// Returns the stronghold levels of this activity's reward rows, in the order the table returns
    /// them.
    /// </summary>
    public List<int> CurrentRoundTargetScores
    {
        get
        {
            List<int> list = new List<int>();
            List<PersonalActivityReward> rewards = ConfigManager.inst.DB_PersonalActivtyReward.GetCurrentRewards(ActivityId, 5);
            for (int i = 0; i < rewards.Count; ++i)
            {
                list.Add(rewards[i].StrongholdLevel);
            }
            return list;
        }
    }

    /// <summary>
    /// Each milestone gets an equal share of the bar, and the first milestone not yet passed is
    /// interpolated from the previous one. E.g. for milestones 10, 15, 20 at level 12: level 12
    /// passes 10 so pre is 10, coaf is (12-10)/(15-10) = 0.4, and p = (1 + 0.4) / 3 ≈ 0.47. A level
    /// at or above the last milestone returns 1.
    /// </summary>
    public float Progress
    {
        get
        {
            float p = 0;
            float stepCoaf = 1f / CurrentRoundTargetScores.Count;
            float coaf = 0f;
            int pre = 0;
            int currentLevel = PlayerData.inst.CityData.mStronghold.mLevel;
            if(currentLevel >= CurrentRoundTargetScores[CurrentRoundTargetScores.Count - 1])
            {
                return 1f;
            }
            for (int i = 0; i < CurrentRoundTargetScores.Count; ++i )
            {
                if (currentLevel > CurrentRoundTargetScores[i])
                {
                    pre = CurrentRoundTargetScores[i];
                }
                else
                {
                    // Below the first milestone there is no earlier one, so the stronghold level
                    // of the reward row before it serves as the base, and with none found the base
                    // stays 0. E.g. base 5, first milestone 10 and level 8 give coaf 0.6 and p 0.2
                    // for three milestones.
                    if (pre == 0)
                    {
                        PersonalActivityReward reward = ConfigManager.inst.DB_PersonalActivtyReward.GetPreRewards(CurrentRoundTargetScores[0]);
                        if (reward != null)
                        {
                            pre = reward.StrongholdLevel;
                        }
                    }
                    coaf = (float)(currentLevel - pre) / (CurrentRoundTargetScores[i] - pre);
                    p = (i + coaf) * stepCoaf;
                    break;
                }
            }
            if (p > 1f)
            {
                p = 1f;
            }
            return p;
        }
    }

    public override ActivityType Type
    {
        get{return ActivityType.Personal;}
    }
    /// <summary>
    /// Item ids from the six slots of the rank-1 reward row.
    /// </summary>
    public List<int> GetRankTopOneItems()
    {
        List<int> list = new List<int>();
        PersonalActivityRankReward reward = ConfigManager.inst.DB_PersonalActivtyRankReward.GetCurrentRewardByRank(1);
        AddList(list, reward.ItemRewardID_1);
        AddList(list, reward.ItemRewardID_2);
        AddList(list, reward.ItemRewardID_3);
        AddList(list, reward.ItemRewardID_4);
        AddList(list, reward.ItemRewardID_5);
        AddList(list, reward.ItemRewardID_6);
        return list;
    }

    public Dictionary<int, int> GetRankTopOneRewardItems()
    {
        Dictionary<int, int> list = new Dictionary<int, int>();
        PersonalActivityRankReward reward = ConfigManager.inst.DB_PersonalActivtyRankReward.GetCurrentRewardByRank(1);
        AddDict(list, reward.ItemRewardID_1, reward.ItemRewardValue_1);
        AddDict(list, reward.ItemRewardID_2, reward.ItemRewardValue_2);
        AddDict(list, reward.ItemRewardID_3, reward.ItemRewardValue_3);
        AddDict(list, reward.ItemRewardID_4, reward.ItemRewardValue_4);
        AddDict(list, reward.ItemRewardID_5, reward.ItemRewardValue_5);
        AddDict(list, reward.ItemRewardID_6, reward.ItemRewardValue_6);
        return list;
    }
    /// <summary>
    /// Descriptions come from GetToatalRewards, unlike the milestone list, which uses
    /// GetCurrentRewards.
    /// </summary>
    public List<string> GetRequirementDesc()
    {
        List<string> descList = new List<string>();
        List<PersonalActivityReward> infos = ConfigManager.inst.DB_PersonalActivtyReward.GetToatalRewards();
        for (int i = 0; i < infos.Count; ++i)
        {
            descList.Add(infos[i].Description);
        }
        return descList;
    }
    public override void Decode(Hashtable datas)
    {
        if (datas == null)
            return;
        // Score and rank are optional, and a value that does not parse becomes 0.
        base.Decode(datas);
        string id = string.Empty;
        if (datas.ContainsKey("score"))
        {
            id = datas["score"].ToString();
            int.TryParse(id, out _currentScore);
        }
        if (datas.ContainsKey("rank"))
        {
            id = datas["rank"].ToString();
            int.TryParse(id, out _currentRank);
        }
        _empty = false;
    }
}
