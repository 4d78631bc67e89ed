/*
 * Parses the arena rank reward table, keyed by its ID column. GetTotals returns all rows sorted by
 * internalId and keeps them cached in _list until Clear empties it. The other members look rows up
 * by string id or internalId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;


public class ConfigDKArenaRankReward
{
	public Dictionary<string, DKArenaRankReward> datas;
	Dictionary<int, DKArenaRankReward> dicByUniqueId;

	private ConfigParse parse = new ConfigParse();

	List<DKArenaRankReward> _list = new List<DKArenaRankReward>();

	public List<DKArenaRankReward> GetTotals()
	{
		// The list is built once and cached. Clear empties it, so it is rebuilt
		// after a rebuild.
		if (_list.Count > 0)
		{
			// An empty table leaves the list empty, so every call scans the map again.
			return _list;
		}

		// Reads the internalId map, so BuildDB must have run before the first call.
		var itor = dicByUniqueId.Values.GetEnumerator();
		while (itor.MoveNext())
		{
			_list.Add(itor.Current);
		}
		// Sorts ascending by internalId, so rows with ids 3, 1, 2 come out as 1, 2, 3.
		_list.Sort(Compare);
		return _list;
	}

	private int Compare(DKArenaRankReward a, DKArenaRankReward b)
	{
		return a.internalId.CompareTo(b.internalId);
	}

	public void BuildDB(object res)
	{
		parse.Parse<DKArenaRankReward, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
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

		// Emptying the cache makes the next GetTotals refill it from the newly built maps.
		_list.Clear();
	}

	/// <summary>
	/// 检查有没有指定internalId的内容
	/// </summary>
	/// <param name="internalId">Internal id.</param>
	public bool Contains(int internalId)
	{
		return dicByUniqueId.ContainsKey(internalId);
	}

	/// <summary>
	/// 检查有没有指定id的内容
	/// </summary>
	/// <param name="id">Identifier.</param>
	public bool Contains(string id)
	{
		return datas.ContainsKey(id);
	}

	public DKArenaRankReward GetItem(int internalId)
	{
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}
		return null;
	}

	public DKArenaRankReward GetItem(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
