/*
 * One roulette table row: a minimum level, a group, an integer weight, and a reward given as a
 * type, a reward string and a value.
 */
using UnityEngine;


public class CasinoRouletteInfo
{
	public int internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "lvl_min")]
	public int minLevel;

	[Config(Name = "group_id")]
	public int groupId;

	[Config(Name = "weight")]
	public int weight;

	[Config(Name = "type")]
	public string type;

	[Config(Name = "reward")]
	public string reward;

	[Config(Name = "value")]
	public int value;
}
