/*
 * One jackpot table row: a reward id with an integer weight and a type.
 */
using UnityEngine;

public class CasinoJackpotInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "type")]
	public int type;

	[Config(Name = "reward")]
	public int rewardId;

	[Config(Name = "weight")]
	public int weight;
}
