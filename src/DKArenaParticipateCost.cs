/*
 * One arena cost row: the attempt number and its gold cost.
 */
using System;
using Random = UnityEngine.Random;


public class DKArenaParticipateCost
{
	public int internalId;

	[Config(Name = "id")]
	public string ID;

	[Config(Name = "times")]
	public int Times;

	[Config(Name = "cost_gold")]
	public int Cost;
}
