/*
 * Maps the personal activity rank reward table, where each row pairs a rank with up to six item id
 * and amount slots, and looks rows up by numeric id, string id or rank. BuildDB fills both
 * dictionaries and must run before any getter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//个人活动配置
public class PersonalActivityRankReward
{
	/// <summary>
	/// Not read from the table by a Config attribute.
	/// </summary>
	public int internalId;
	/// <summary>
	/// 奖励序号
	/// </summary>
	[Config(Name = "id")]
	public string ID;
	/// <summary>
	/// 排名
	/// </summary>
	[Config(Name = "rank")]
	public int Rank;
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

public class ConfigPersonalActivityRankReward{
	private ConfigParse parse = new ConfigParse();
	private Dictionary<string, PersonalActivityRankReward> datas;
	private Dictionary<int, PersonalActivityRankReward> dicByUniqueId;
	private Dictionary<int, PersonalActivityRankReward> dicByMainInternalID;
	public ConfigPersonalActivityRankReward()
	{
	}
	public void BuildDB(object res)
	{
		parse.Parse<PersonalActivityRankReward,string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// Builds a new list on each call, in the order the dictionary enumerates its values, with no
	/// sort.
	/// </summary>
	public List<PersonalActivityRankReward> GetTotalRewardInfos()
	{
    	List<PersonalActivityRankReward> list = new List<PersonalActivityRankReward>();
		foreach (PersonalActivityRankReward reward in dicByUniqueId.Values)
		{
			list.Add(reward);
		}
		return list;
	}
	public PersonalActivityRankReward GetData(int id)
	{
		if(dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}
	public PersonalActivityRankReward GetData(string id)
	{
		if(datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
	public PersonalActivityRankReward GetDataByMainInternalID(int internalID)
	{
		return null;
	}

	public PersonalActivityRankReward GetCurrentRewardByRank(int rank)
	{//搜索，不会太慢吧

		// Linear scan that returns the first row whose Rank equals rank exactly, or null if none
		// does.
		foreach (PersonalActivityRankReward reward in dicByUniqueId.Values)
		{
			if(reward.Rank == rank)
			{
				return reward;
			}
		}
		return null;
	}
	
	private Dictionary<string, PersonalActivityRankReward> rewardInfoMap;
	public PersonalActivityRankReward GetDataByID(string id)
	{
		// The map is built once, on the first call, from the rows keyed by unique id; two rows
		// with the same ID make Add throw.
		if (rewardInfoMap == null) {
			rewardInfoMap = new Dictionary<string, PersonalActivityRankReward>();
			foreach (KeyValuePair<int, PersonalActivityRankReward> data in dicByUniqueId) {
				rewardInfoMap.Add(data.Value.ID, data.Value);
			}
		}
		// An id that is not in the map throws KeyNotFoundException instead of returning null.
		return rewardInfoMap[id];
	}
}
