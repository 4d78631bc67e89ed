/*
 * One row of the building idle text table; ConfigBuildingIdle uses the type column to index rows
 * by building.
 */
using UnityEngine;

/// <summary>
/// 建筑闲置文本表.
/// </summary>
public class BuildingIdleInfo
{
	//id
	public long internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "type")]
	public string buildingtype;

	[Config(Name = "intro_1")]
	public string intro_1;

	[Config(Name = "intro_2")]
	public string intro_2;
}
