/*
 * One row of the simulator forbidden table: a string id, its string value and the internal id.
 */
using UnityEngine;
/// <summary>
/// 模拟器屏蔽表：SimulatorForbidden.csv
/// </summary>
public class SimulatorForbiddenInfo
{
	public int  internalId;
	[Config(Name = "id")]
	public string ID;
	[Config(Name = "value")]
	public string value;
}
