/*
 * Loads the abyss rank reward table, where each row covers ranks rankMin to rankMax and carries up
 * to six pairs of reward ID and amount. BuildDB fills the lookups and refills AllRankReward
 * ordered by rankMin. The two array properties expose the six pairs in parallel, so index i of one
 * matches index i of the other.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class AbyssRankRewardInfo
{
	public int internalId;
	[ConfigAttribute(Name = "id")]
	public string ID;
	[ConfigAttribute(Name = "rank_min")]
	public int rankMin;
	[ConfigAttribute(Name = "rank_max")]
	public int rankMax;
	[ConfigAttribute(Name = "reward_id_1")] public int rewardId1;
	[ConfigAttribute(Name = "reward_value_1")] public int rewardValue1;
	[ConfigAttribute(Name = "reward_id_2")] public int rewardId2;
	[ConfigAttribute(Name = "reward_value_2")] public int rewardValue2;
	[ConfigAttribute(Name = "reward_id_3")] public int rewardId3;
	[ConfigAttribute(Name = "reward_value_3")] public int rewardValue3;
	[ConfigAttribute(Name = "reward_id_4")] public int rewardId4;
	[ConfigAttribute(Name = "reward_value_4")] public int rewardValue4;
	[ConfigAttribute(Name = "reward_id_5")] public int rewardId5;
	[ConfigAttribute(Name = "reward_value_5")] public int rewardValue5;
	[ConfigAttribute(Name = "reward_id_6")] public int rewardId6;
	[ConfigAttribute(Name = "reward_value_6")] public int rewardValue6;
	private int[] _allRewardId;
	public int[] allRewardId
	{
		get
		{
			if (_allRewardId == null)
			{
				// Built on the first read and then cached, so changes to rewardId1 to rewardId6
				// made after that read are not seen. Slot 0 holds rewardId1 and slot 5 holds
				// rewardId6.
				_allRewardId = new int[]{rewardId1, rewardId2, rewardId3, rewardId4, rewardId5, rewardId6};
			}
			return _allRewardId;
		}
	}
	
	private int[] _allRewardValue;
	public int[] allRewardValue
	{
		get
		{
			if (_allRewardValue == null)
			{
				// Uses the same order as allRewardId, so allRewardValue[i] is the amount for
				// allRewardId[i]; it is also cached after the first read.
				_allRewardValue = new int[]{rewardValue1, rewardValue2, rewardValue3, rewardValue4, rewardValue5, rewardValue6};
			}
			return _allRewardValue;
		}
	}
}

public class ConfigAbyssRankReward
{
	public Dictionary<string, AbyssRankRewardInfo> datas;
	private Dictionary<int, AbyssRankRewardInfo> dicByUniqueId;
	
	/// <summary>
	/// Created once and refilled by each BuildDB call. Clear leaves it as
	/// it is.
	/// </summary>
	private List<AbyssRankRewardInfo> _allRankReward = new List<AbyssRankRewardInfo>();
	public List<AbyssRankRewardInfo> AllRankReward
	{
		get
		{
			return _allRankReward;
		}
	}

	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<AbyssRankRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		// Emptied first so that a reload does not keep rows from the previous table.
		_allRankReward.Clear();
		foreach (AbyssRankRewardInfo item in datas.Values)
		{
			_allRankReward.Add(item);
		}
		// Sorts by ascending rankMin, so ranges starting at 11, 1 and 4 become 1, 4, 11. Rows with
		// equal rankMin keep no fixed order.
		_allRankReward.Sort(delegate(AbyssRankRewardInfo x, AbyssRankRewardInfo y) { return x.rankMin.CompareTo(y.rankMin); });
	}
	
	public AbyssRankRewardInfo GetData(int id)
	{
		if(dicByUniqueId.ContainsKey(id))
			return dicByUniqueId[id];
		return null;
	}
	
	public AbyssRankRewardInfo GetData(string id)
	{
		if(datas.ContainsKey(id))
			return datas[id];
		return null;
	}
	
	public void Clear()
	{
		if (datas != null) {
			datas.Clear ();
			datas = null;
		}
		if (dicByUniqueId != null) {
			dicByUniqueId.Clear ();
			dicByUniqueId = null;
		}
	}
}
