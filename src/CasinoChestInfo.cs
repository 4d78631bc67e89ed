/*
 * One casino chest row, with a level range, a group weight, nine reward slots and a highlight
 * index. Each reward slot has a type, an item and a weight. GetRewardItemInfo gathers the nine
 * slot fields into a dictionary keyed 0 to 8, so callers can loop over the slots instead of
 * reading each field by name.
 */
using UnityEngine;
using System.Collections.Generic;


public class CasinoChestInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "lvl_min")]
	public int minLevel;

	[Config(Name = "lvl_max")]
	public int maxLevel;

	/// <summary>
	/// Weight of this row within its group; the reward weights below are separate, one for each
	/// slot.
	/// </summary>
	[Config(Name = "group_weight")]
	public float groupWeight;

	[Config(Name = "reward_type_1")]
	public string rewardType1;

	[Config(Name = "reward_item_1")]
	public string rewardItemId1;

	[Config(Name = "weight_1")]
	public float rewardWeight1;

	[Config(Name = "reward_type_2")]
	public string rewardType2;

	[Config(Name = "reward_item_2")]
	public string rewardItemId2;

	[Config(Name = "weight_2")]
	public float rewardWeight2;

	[Config(Name = "reward_type_3")]
	public string rewardType3;

	[Config(Name = "reward_item_3")]
	public string rewardItemId3;

	[Config(Name = "weight_3")]
	public float rewardWeight3;

	[Config(Name = "reward_type_4")]
	public string rewardType4;

	[Config(Name = "reward_item_4")]
	public string rewardItemId4;

	[Config(Name = "weight_4")]
	public float rewardWeight4;

	[Config(Name = "reward_type_5")]
	public string rewardType5;

	[Config(Name = "reward_item_5")]
	public string rewardItemId5;

	[Config(Name = "weight_5")]
	public float rewardWeight5;

	[Config(Name = "reward_type_6")]
	public string rewardType6;

	[Config(Name = "reward_item_6")]
	public string rewardItemId6;

	[Config(Name = "weight_6")]
	public float rewardWeight6;

	[Config(Name = "reward_type_7")]
	public string rewardType7;

	[Config(Name = "reward_item_7")]
	public string rewardItemId7;

	[Config(Name = "weight_7")]
	public float rewardWeight7;

	[Config(Name = "reward_type_8")]
	public string rewardType8;

	[Config(Name = "reward_item_8")]
	public string rewardItemId8;

	[Config(Name = "weight_8")]
	public float rewardWeight8;

	[Config(Name = "reward_type_9")]
	public string rewardType9;

	[Config(Name = "reward_item_9")]
	public string rewardItemId9;

	[Config(Name = "weight_9")]
	public float rewardWeight9;

	/// <summary>
	/// Index of the slot to highlight, read as an integer from the high_light column.
	/// </summary>
	[Config(Name = "high_light")]
	public int highlightIndex;

	/// <summary>
	/// Shared per instance: every call to GetRewardItemInfo refills this same object and returns
	/// it, so a result a caller kept from an earlier call changes too.
	/// </summary>
	public Dictionary<int, RewardItemInfo> dicRewardItemInfo = new Dictionary<int, RewardItemInfo>();

	public Dictionary<int, RewardItemInfo> GetRewardItemInfo()
	{
		// Clearing first is required, because Dictionary.Add throws on a key that is already
		// present; a second call would otherwise fail at key 0.
		dicRewardItemInfo.Clear();
		// Key 0 holds slot 1, so slot n sits at key n-1. All nine keys are added even when a
		// slot's columns are empty.
		dicRewardItemInfo.Add(0, new RewardItemInfo { type = rewardType1, reward = rewardItemId1, weight = rewardWeight1 });
		dicRewardItemInfo.Add(1, new RewardItemInfo { type = rewardType2, reward = rewardItemId2, weight = rewardWeight2 });
		dicRewardItemInfo.Add(2, new RewardItemInfo { type = rewardType3, reward = rewardItemId3, weight = rewardWeight3 });
		dicRewardItemInfo.Add(3, new RewardItemInfo { type = rewardType4, reward = rewardItemId4, weight = rewardWeight4 });
		dicRewardItemInfo.Add(4, new RewardItemInfo { type = rewardType5, reward = rewardItemId5, weight = rewardWeight5 });
		dicRewardItemInfo.Add(5, new RewardItemInfo { type = rewardType6, reward = rewardItemId6, weight = rewardWeight6 });
		dicRewardItemInfo.Add(6, new RewardItemInfo { type = rewardType7, reward = rewardItemId7, weight = rewardWeight7 });
		dicRewardItemInfo.Add(7, new RewardItemInfo { type = rewardType8, reward = rewardItemId8, weight = rewardWeight8 });
		dicRewardItemInfo.Add(8, new RewardItemInfo { type = rewardType9, reward = rewardItemId9, weight = rewardWeight9 });
		return dicRewardItemInfo;
	}

	/// <summary>
	/// Copies one slot's three columns, with the weight kept as the float read from the table.
	/// </summary>
	public class RewardItemInfo
	{
		public string type;
		public string reward;
		public float weight;
	}
}
