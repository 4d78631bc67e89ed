using UnityEngine;
using System.Collections;

using System.Collections.Generic;

/// <summary>
/// 公共信息表.
/// </summary>
public class ConfigBuildingIdleCommon
{
	/// <summary>
	/// Common text rows, indexed by string id and by internal id.
	/// </summary>
	Dictionary<string, BuildingIdleCommonInfo> datas;
	Dictionary<long, BuildingIdleCommonInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<BuildingIdleCommonInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// Clear 清理数据
	/// </summary>
	public void Clear()
	{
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
	/// 通过internalId获得公共信息数据
	/// </summary>
	/// <returns>The building idle common info.</returns>
	/// <param name="internalId">Internal identifier.</param>
	public BuildingIdleCommonInfo GetBuildingIdleCommonInfo(long internalId)
	{
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}
		return null;
	}

	/// <summary>
	/// 通过字符串id获得公共信息数据
	/// </summary>
	/// <returns>The building idle common info.</returns>
	/// <param name="id">Identifier.</param>
	public BuildingIdleCommonInfo GetBuildingIdleCommonInfo(string id)
	{
		// Throws if BuildDB has not run or Clear has run, because datas is null then.
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}

	/// <summary>
	/// Counts rows by string id. Throws when datas is null.
	/// </summary>
	public int GetBuildingIdleCommonCount()
	{
		return datas.Count;
	}
}
