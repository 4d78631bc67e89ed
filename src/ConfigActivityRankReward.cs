/*
 * Holds the activity rank reward table, where each row ties an inclusive rank range of one
 * activity to up to six item and amount pairs. Lookups scan every row of the string-keyed
 * dictionary set by BuildDB. The list methods return new lists sorted by ascending MinRank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;

public class ActivityRankRewardInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	/// <summary>
	/// Compared against the activity_id argument of the lookups below.
	/// </summary>
	[Config(Name = "activity_id")]
	public int ActivityMainSubInfo_ID;

	[Config(Name = "type")]
	public int Type;
	
	[Config(Name = "rank_min")]
	public int MinRank;
	
	[Config(Name = "rank_max")]
	public int MaxRank;
	
	[Config(Name = "rank_reward_1")]
	public int ItemRewardID_1;
	
	[Config(Name = "rank_reward_value_1")]
	public int ItemRewardValue_1;

	[Config(Name = "rank_reward_2")]
	public int ItemRewardID_2;

	[Config(Name = "rank_reward_value_2")]
	public int ItemRewardValue_2;
	
	[Config(Name = "rank_reward_3")]
	public int ItemRewardID_3;
	
	[Config(Name = "rank_reward_value_3")]
	public int ItemRewardValue_3;

	[Config(Name = "rank_reward_4")]
	public int ItemRewardID_4;

	[Config(Name = "rank_reward_value_4")]
	public int ItemRewardValue_4;

	[Config(Name = "rank_reward_5")]
	public int ItemRewardID_5;
	
	[Config(Name = "rank_reward_value_5")]
	public int ItemRewardValue_5;

	[Config(Name = "rank_reward_6")]
	public int ItemRewardID_6;

	[Config(Name = "rank_reward_value_6")]
	public int ItemRewardValue_6;

}


public class ConfigActivityRankReward
{
	public Dictionary<string, ActivityRankRewardInfo> datas;
	private Dictionary<int, ActivityRankRewardInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();
	
	public ConfigActivityRankReward()
	{
	}
	
	public void BuildDB(object res)
	{
		parse.Parse<ActivityRankRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// Returns the first row, in dictionary order, for this activity whose range holds rank, or
	/// null. Example: MinRank 4 and MaxRank 10 match ranks 4 through 10.
	/// </summary>
	public ActivityRankRewardInfo GetRewardInfo(int activity_id, int rank)
	{
		foreach (var info in datas.Values)
		{
			if (info == null)
			{
				continue;
			}
			else if (info.ActivityMainSubInfo_ID == activity_id &&
			         rank >= info.MinRank && rank <= info.MaxRank)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// Collects rows whose activity id is 0, so GetRewardInfos(0) yields the same set.
	/// </summary>
	public List<ActivityRankRewardInfo> GetTotalRewardInfos()
	{
		List<ActivityRankRewardInfo> rewardInfos = new List<ActivityRankRewardInfo>();
		
		foreach (var info in datas.Values)
		{
			if (info == null)
			{
				continue;
			}
			else if (info.ActivityMainSubInfo_ID == 0)
			{
				rewardInfos.Add(info);
			}
		}

		// List.Sort is not stable, so rows with equal MinRank may come back in any order.
		rewardInfos.Sort((ActivityRankRewardInfo x, ActivityRankRewardInfo y) => (x.MinRank.CompareTo(y.MinRank)));

		return rewardInfos;
	}

	/// <summary>
	/// Returns an empty list, not null, when no row matches.
	/// </summary>
	public List<ActivityRankRewardInfo> GetRewardInfos(int activity_id)
	{
		List<ActivityRankRewardInfo> rewardInfos = new List<ActivityRankRewardInfo>();
		
		foreach (var info in datas.Values)
		{
			if (info == null)
			{
				continue;
			}
			else if (info.ActivityMainSubInfo_ID == activity_id)
			{
				rewardInfos.Add(info);
			}
		}
		
		rewardInfos.Sort((ActivityRankRewardInfo x, ActivityRankRewardInfo y) => (x.MinRank.CompareTo(y.MinRank)));
		
		return rewardInfos;
	}


	/// <summary>
	/// Returns null on a miss; needs BuildDB first because dicByUniqueId starts null.
	/// </summary>
	public ActivityRankRewardInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}
	
	public ActivityRankRewardInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
