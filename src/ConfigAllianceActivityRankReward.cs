/*
 * Holds alliance activity rank rewards, where each row ties an inclusive rank range of an alliance
 * activity to up to six item and amount pairs. All queries scan the string-keyed dictionary filled
 * by BuildDB. List queries return new lists sorted by ascending MinRank, and single lookups return
 * null on a miss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;

public class AllianceActivityRankRewardInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	/// <summary>
	/// Read from the alliance_activity_id column and compared against the activity_id argument
	/// below.
	/// </summary>
	[Config(Name = "alliance_activity_id")]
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

public class ConfigAllianceActivityRankReward
{
	/// <summary>
	/// Public, so callers can read or replace the rows directly; the queries below need it to stay
	/// non-null.
	/// </summary>
	public Dictionary<string, AllianceActivityRankRewardInfo> datas;
	private Dictionary<int, AllianceActivityRankRewardInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();
	
	public ConfigAllianceActivityRankReward()
	{
	}
	
	public void BuildDB(object res)
	{
		parse.Parse<AllianceActivityRankRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	/// <summary>
	/// If ranges overlap, the first match in dictionary order wins. Example: a row with MinRank 1
	/// and MaxRank 3 serves ranks 1, 2 and 3 of that activity.
	/// </summary>
	public AllianceActivityRankRewardInfo GetRewardInfo(int activity_id, int rank)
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
	/// Collects rows whose activity id is 0, the same set GetRewardInfos(0) returns.
	/// </summary>
	public List<AllianceActivityRankRewardInfo> GetTotalRewardInfos()
	{
		List<AllianceActivityRankRewardInfo> rewardInfos = new List<AllianceActivityRankRewardInfo>();
		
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
		
		// List.Sort is not stable, so rows with equal MinRank can appear in any order.
		rewardInfos.Sort((AllianceActivityRankRewardInfo x, AllianceActivityRankRewardInfo y) => (x.MinRank.CompareTo(y.MinRank)));
		
		return rewardInfos;
	}
	
	/// <summary>
	/// Returns an empty list, never null, when nothing matches.
	/// </summary>
	public List<AllianceActivityRankRewardInfo> GetRewardInfos(int activity_id)
	{
		List<AllianceActivityRankRewardInfo> rewardInfos = new List<AllianceActivityRankRewardInfo>();
		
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
		
		rewardInfos.Sort((AllianceActivityRankRewardInfo x, AllianceActivityRankRewardInfo y) => (x.MinRank.CompareTo(y.MinRank)));
		
		return rewardInfos;
	}
	
	public AllianceActivityRankRewardInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}
	
	/// <summary>
	/// Returns null for an unknown ID, but throws while datas is null before BuildDB.
	/// </summary>
	public AllianceActivityRankRewardInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
