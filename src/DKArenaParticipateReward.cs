/*
 * One arena participation reward row: the attempt count that earns it and its custom-parsed reward
 * set.
 */
using System;
using Random = UnityEngine.Random;


public class DKArenaParticipateReward
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "times")]
	public int Times;

	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward Rewards;
}
