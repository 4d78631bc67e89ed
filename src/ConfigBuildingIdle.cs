/*
 * Parses the building idle text table into two lookups, one by string id and one by internalId. It
 * then builds a third map from building type to row. Every getter returns null when no row
 * matches.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

/// <summary>
///  建筑闲置文本表解析类.
/// </summary>
public class ConfigBuildingIdle
{
	Dictionary<string, BuildingIdleInfo> datas;
	Dictionary<long, BuildingIdleInfo> dicByUniqueId;
	/// <summary>
	/// Holds one row per type. Dictionary.Add throws ArgumentException when two rows share a type,
	/// and it throws when a type is null.
	/// </summary>
	Dictionary<string, BuildingIdleInfo> databybuildingtype = new Dictionary<string, BuildingIdleInfo>();
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<BuildingIdleInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
		// Emptying the map first lets BuildDB run again without a duplicate-key exception.
		databybuildingtype.Clear();

		foreach (var item in datas)
		{
			databybuildingtype.Add(item.Value.buildingtype, item.Value);
		}
	}

	/// <summary>
	/// Clear 清理数据
	/// </summary>
	public void Clear()
	{
		// Releases only the two parsed maps; the type map keeps its entries until the next
		// BuildDB.
		if (datas != null)
		{
			datas.Clear();
			datas = null;
		}

		if (dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
	}

	/// <summary>
	/// 通过internalId获得建筑闲置文本数据
	/// </summary>
	/// <returns>The building idle info.</returns>
	/// <param name="internalId">Internal identifier.</param>
	public BuildingIdleInfo GetBuildingIdleInfo(long internalId)
	{
		// The null check covers calls made before BuildDB or after Clear have left the map unset.
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}
		return null;
	}

	/// <summary>
	/// 通过字符串id获得建筑闲置文本数据
	/// </summary>
	/// <returns>The building idle info.</returns>
	/// <param name="id">Identifier.</param>
	public BuildingIdleInfo GetBuildingIdleInfo(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}

	public BuildingIdleInfo GetBuildingIdleInfoByBuildingType(string type)
	{
		if (databybuildingtype.ContainsKey(type))
		{
			return databybuildingtype[type];
		}
		return null;
	}
}
