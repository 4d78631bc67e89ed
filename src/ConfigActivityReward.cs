/*
 * Stores activity step rewards, where each row gives, for one activity and one stronghold level,
 * three score thresholds with an item and amount each. Besides the two indexes from BuildDB, two
 * more are built from dicByUniqueId on first use and then kept: one by activity id and one by
 * string ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivityRewardInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "activity_id")]
	public int ActivityMainSubInfo_ID;
	
	[Config(Name = "stronghold_lv")]
	public int StrongholdLev;
	
	[Config(Name = "step_req_value_1")]
	public int RequireScore_1;
	
	[Config(Name = "step_reward_1")]
	public int ItemRewardID_1;
	
	[Config(Name = "step_reward_value_1")]
	public int ItemRewardValue_1;
	
	[Config(Name = "step_req_value_2")]
	public int RequireScore_2;
	
	[Config(Name = "step_reward_2")]
	public int ItemRewardID_2;
	
	[Config(Name = "step_reward_value_2")]
	public int ItemRewardValue_2;
	
	[Config(Name = "step_req_value_3")]
	public int RequireScore_3;
	
	[Config(Name = "step_reward_3")]
	public int ItemRewardID_3;
	
	[Config(Name = "step_reward_value_3")]
	public int ItemRewardValue_3;

}

public class ConfigActivityReward
{
	private Dictionary<string, ActivityRewardInfo> datas;//所有的数据
	private Dictionary<int, ActivityRewardInfo> dicByUniqueId; //所有数据的二级索引
	/// <summary>
	/// Holds one row per activity id, the first met in dictionary order; stays null until
	/// GetDataByMainInternalID runs.
	/// </summary>
	private Dictionary<int, ActivityRewardInfo> dicByMainInternalID; //所有数据的三级索引
	ConfigParse parse = new ConfigParse();

	private Dictionary<string, ActivityRewardInfo> rewardInfoMap;

	
	public ConfigActivityReward()
	{
	}
	
	public void BuildDB(object res)
	{
		parse.Parse<ActivityRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	public ActivityRewardInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}
	
	public ActivityRewardInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}

	public ActivityRewardInfo GetDataByMainInternalID(int internalID)
	{
		if (dicByMainInternalID == null)
		{
			dicByMainInternalID = new Dictionary<int, ActivityRewardInfo>();
			foreach (var v in dicByUniqueId)
			{
				if (!dicByMainInternalID.ContainsKey(v.Value.ActivityMainSubInfo_ID))
				{
					dicByMainInternalID.Add(v.Value.ActivityMainSubInfo_ID, v.Value);
				}
			}
		}

		// Throws KeyNotFoundException for an activity id with no rows.
		return dicByMainInternalID[internalID];
	}

	/// <summary>
	/// Needs an exact StrongholdLev match, so with rows for levels 5 and 10, lev 7 returns null. id
	/// must also name a loaded ActivityMainSub row.
	/// </summary>
	public ActivityRewardInfo GetCurrentStepReward(int id, int lev)
	{
		ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(id);

		foreach (var v in dicByUniqueId.Values)
		{
			if (v == null)
			{
				continue;
			}
			else if (v.ActivityMainSubInfo_ID == subInfo.internalId &&
			         v.StrongholdLev == lev)
			{
				return v;
			}
		}

		return null;
	}

	public ActivityRewardInfo GetDataByID(string id)
	{
		if (rewardInfoMap == null)
		{
			rewardInfoMap = new Dictionary<string, ActivityRewardInfo>();
			foreach (var val in dicByUniqueId)
			{
				// Add throws ArgumentException if two rows share an ID.
				rewardInfoMap.Add(val.Value.ID, val.Value);
			}
		}

		// Unlike GetData(string), a missing id throws here instead of returning null.
		return rewardInfoMap[id];
	}
	
}
