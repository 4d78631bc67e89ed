/*
 * Parses the arena participation reward table, keyed by its ID column. It finds the reward row for
 * a given attempt count by scanning all rows. GetRewardDetail turns that row's Reward into a map
 * from item internal ID to amount.
 */
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;


public class ConfigDKArenaParticipateReward
{
	public Dictionary<string, DKArenaParticipateReward> datas;
	Dictionary<int, DKArenaParticipateReward> dicByUniqueId;

	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<DKArenaParticipateReward, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// 根据次数取得奖励的总次数
	/// </summary>
	/// <returns></returns>
	public int GetTotalTimes()
	{
		return datas.Count;
	}

	/// <summary>
	/// 根据次数取得达到条件后的次数对应的奖励
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public DKArenaParticipateReward GetReward(int time)
	{
		var itor = datas.Values.GetEnumerator();

		while (itor.MoveNext())
		{
			// When several rows share a times value, the first one in dictionary enumeration order
			// is returned.
			if (itor.Current.Times == time)
			{
				return itor.Current;
			}
		}

		return null;
	}

	/// <summary>
	/// 根据次数取得该次数的奖励详细
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public Dictionary<int, int> GetRewardDetail(int time)
	{
		// The result is an empty dictionary rather than null when no row matches.
		var res = new Dictionary<int, int>();

		var rewardData = GetReward(time);
		if (rewardData != null)
		{
			var values = rewardData.Rewards.GetRewards();
			for (int i = 0; i < values.Count; ++i)
			{
				// Each reward entry becomes one pair; Add throws ArgumentException when two
				// entries share an internalID.
				res.Add(values[i].internalID, values[i].value);
			}
		}
		return res;
	}

	/// <summary>
	/// Clear 清理数据
	/// </summary>
	public void Clear()
	{
		if (datas != null)
		{
			datas.Clear();
			datas = null;
		}

		if (dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
	}

	/// <summary>
	/// 检查有没有指定internalId的内容
	/// </summary>
	/// <param name="internalId">Internal id.</param>
	public bool Contains(int internalId)
	{
		// Has no null check, so BuildDB must have filled the map first.
		return dicByUniqueId.ContainsKey(internalId);
	}

	/// <summary>
	/// 检查有没有指定id的内容
	/// </summary>
	/// <param name="id">Identifier.</param>
	public bool Contains(string id)
	{
		return datas.ContainsKey(id);
	}

	public DKArenaParticipateReward GetItem(int internalId)
	{
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}
		return null;
	}

	public DKArenaParticipateReward GetItem(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
