using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Building glory tiers, indexed by string id, by internal id, and as a list in parse order.
/// </summary>
public class ConfigBuildingGloryMain
{
	Dictionary<string, BuildingGloryMainInfo> _datas;
	Dictionary<int, BuildingGloryMainInfo> _dicByUniqueId;
	List<BuildingGloryMainInfo> _buildingGloryMainInfoList = new List<BuildingGloryMainInfo>();

	/// <summary>
	/// build db.
	/// </summary>
	/// <param name="res">Res.</param>
	public void BuildDB(object res)
	{
		var parse = new ConfigParse();
		// Fills both dictionaries from the same rows. Both are replaced on each call.
		parse.Parse<BuildingGloryMainInfo, string>(res as Hashtable, "id", out _datas, out _dicByUniqueId);

		// Rows with a null entry or an empty id stay in the dictionaries but are left out of the
		// list.
		var itor = _datas.Values.GetEnumerator();
		while (itor.MoveNext())
		{
			if (itor.Current == null)
				continue;
			if (!System.String.IsNullOrEmpty(itor.Current.id))
			{
				// The list is not cleared first, so calling BuildDB twice without Clear adds every
				// row again.
				_buildingGloryMainInfoList.Add(itor.Current);
			}
		}
	}

	//清理数据.
	public void Clear()
	{
		if (_datas != null)
		{
			_datas.Clear();
		}

		if (_dicByUniqueId != null)
		{
			_dicByUniqueId.Clear();
		}
		if (_buildingGloryMainInfoList != null)
		{
			_buildingGloryMainInfoList.Clear();
		}
	}

	/// <summary>
	/// Gets the cfg data.
	/// </summary>
	/// <returns>The cfg data.</returns>
	public List<BuildingGloryMainInfo> GetBuildingGloryMainInfoList()
	{
		// Returns the live list, so callers must not change it.
		return _buildingGloryMainInfoList;
	}

	/// <summary>
	/// Get the specified interalId.
	/// </summary>
	/// <param name="interalId">Interal identifier.</param>
	public BuildingGloryMainInfo Get(int interalId)
	{
		// Throws if called before BuildDB, because _dicByUniqueId is still null then.
		if (_dicByUniqueId.ContainsKey(interalId))
		{
			return _dicByUniqueId[interalId];
		}
		return null;
	}

	/// <summary>
	/// Items the specified id.
	/// </summary>
	/// <param name="id">Identifier.</param>
	public BuildingGloryMainInfo Get(string id)
	{
		if (_datas.ContainsKey(id))
		{
			return _datas[id];
		}
		return null;
	}

	/// <summary>
	/// Gets the next level buildingGloryInfo.
	/// </summary>
	/// <returns>The next building glory info.</returns>
	/// <param name="internalId">Internal identifier.</param>
	public BuildingGloryMainInfo GetNextBuildingGloryInfo(int internalId)
	{
		// Returns null when the id is unknown or the tier is the last one.
		var info = Get(internalId);
		if (info != null)
		{
			return Get(info.nextId);
		}
		return null;
	}
}
