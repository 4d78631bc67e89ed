/*
 * Config row for one community reward, keyed by id, holding its parsed rewards.
 */
using UnityEngine;

public class AnniversaryCommunityRewardInfo
{
	public int internalId;
	
	[Config(Name = "id")] 
	public string id;

	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;
}
