/*
 * One row of the common text table, giving its string id and content.
 */
using UnityEngine;

/// <summary>
/// 公共信息表
/// </summary>
public class BuildingIdleCommonInfo
{
	//id
	public long internalId;

	[Config(Name = "id")]
	public string id;

	[Config(Name = "content")]
	public string content;
}
