/*
 * One arena rank reward row: a rank range given by RankMin and RankMax, and the reward set parsed
 * for it.
 */
using System;
using Random = UnityEngine.Random;

public class  DKArenaRankReward
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "rank_min")]
	public int RankMin;

	[Config(Name = "rank_max")]
	public int RankMax;

	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;
}
