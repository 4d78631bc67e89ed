/*
 * Holds score-requirement tiers. Each tier needs an individual score and an alliance score and
 * carries fund, honor and up to six reward id/value pairs. BuildDB parses the tiers, keeps entries
 * with a non-empty ID and sorts them by the number after "fallen_knight_score_req_", so list
 * position follows that number. GetData and the achieved-tier search both walk this sorted list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
public class FallenKnightScoreReqInfo{
	public int internalId;
	
	[Config(Name = "id")]
	public string ID;
	
	/// <summary>
	/// A tier counts as reached only when this score and AllianceReqScore are both met.
	/// </summary>
	[Config(Name = "need_self_score")]
	public long IndividualReqScore;
	
	[Config(Name = "need_alliance_score")]
	public long AllianceReqScore;
	
	[Config(Name = "fund")]
	public long RewardFund;
	
	[Config(Name = "honor")]
	public long RewardHonor;
	
	[Config(Name = "reward_id_1")]
	public string RankReward_1;
	
	[Config(Name = "reward_value_1")]
	public string RankRewardValue_1;
	
	[Config(Name = "reward_id_2")]
	public string RankReward_2;
	
	[Config(Name = "reward_value_2")]
	public string RankRewardValue_2;
	
	[Config(Name = "reward_id_3")]
	public string RankReward_3;
	
	[Config(Name = "reward_value_3")]
	public string RankRewardValue_3;
	
	[Config(Name = "reward_id_4")]
	public string RankReward_4;
	
	[Config(Name = "reward_value_4")]
	public string RankRewardValue_4;
	
	[Config(Name = "reward_id_5")]
	public string RankReward_5;
	
	[Config(Name = "reward_value_5")]
	public string RankRewardValue_5;
	
	[Config(Name = "reward_id_6")]
	public string RankReward_6;
	
	[Config(Name = "reward_value_6")]
	public string RankRewardValue_6;
	
}
public class ConfigFallenKnightScoreReq
{
	private Dictionary<string, FallenKnightScoreReqInfo> datas;
	private Dictionary<int, FallenKnightScoreReqInfo> dicByUniqueId;
    private List<FallenKnightScoreReqInfo> scoreReqList = new List<FallenKnightScoreReqInfo>();

    public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<FallenKnightScoreReqInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        foreach (var item in datas.Values)
        {
            if (null == item)
                continue;
            if (string.IsNullOrEmpty(item.ID))
                continue;
            scoreReqList.Add(item);
        }

        scoreReqList.Sort(new Comparison<FallenKnightScoreReqInfo>(SortByID));
    }

    public List<FallenKnightScoreReqInfo> GetScoreReqList()
    {
        return scoreReqList;
    }

    /// <summary>
    /// Walks the tiers in order and stops at the first one where either score falls short,
    /// returning the index before it. Example: self needs 100, 200, 300, alliance needs 0, and
    /// selfScore is 250; tiers 0 and 1 pass, tier 2 fails, so the result is 1. If tier 0 already
    /// fails, the result is still 0. If every tier passes, the result is Count - 1, which is -1 for
    /// an empty list.
    /// </summary>
    public int GetAchievedScoreInfoIndex(long selfScore, long allianceScore)
    {
        for (int i = 0; i < scoreReqList.Count; i++)
        {
            if(selfScore >= scoreReqList[i].IndividualReqScore && allianceScore>= scoreReqList[i].AllianceReqScore)
            {
                continue;
            }
            else
            {
                if(i >= 1)
                {
                    return i - 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        return scoreReqList.Count - 1;
    }

    /// <summary>
    /// Builds the full ID from the number and scans the list linearly; returns null when no tier
    /// has that ID.
    /// </summary>
    public FallenKnightScoreReqInfo GetData(int id)
    {
        for (int i = 0; i < scoreReqList.Count; i++)
        {
            if(scoreReqList[i].ID.Equals("fallen_knight_score_req_" + id))
            {
                return scoreReqList[i];
            }
        }

        return null;
    }

    public int GetScoreInfoId(FallenKnightScoreReqInfo info)
    {
        return GetScoreInfoId(info.ID);
    }

    public int SortByID(FallenKnightScoreReqInfo a, FallenKnightScoreReqInfo b)
    {
        return GetScoreInfoId(a.ID).CompareTo(GetScoreInfoId(b.ID));
    }

    private int GetScoreInfoId(string id)
    {
        // int.Parse throws if the text after the prefix is not an integer, so such an ID aborts
        // the sort in BuildDB.
        return int.Parse(id.Replace("fallen_knight_score_req_", string.Empty));
    }
}
