/*
 * Parses the arena participation cost table, keyed by its ID column, and answers questions about
 * attempt counts. It gives the number of rows, the cost row for a given attempt number, and the
 * highest attempt number that is free. GetByTime and GetFreeTime both scan every row.
 */
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;


public class ConfigDKArenaParticipateCost
{
	public Dictionary<string, DKArenaParticipateCost> datas;
	Dictionary<int, DKArenaParticipateCost> dicByUniqueId;

	private ConfigParse parse = new ConfigParse();

	public void BuildDB(object res)
	{
		parse.Parse<DKArenaParticipateCost, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	/// <summary>
	/// 获得总挑战次数
	/// </summary>
	/// <returns></returns>
	public int GetTotalTimes()
	{
		// This counts rows, so it equals the number of attempts only when each row covers one
		// attempt.
		return datas.Count;
	}

	/// <summary>
	/// 根据次数取的单次的挑战消耗
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public DKArenaParticipateCost GetByTime(int time)
	{
		var itor = datas.Values.GetEnumerator();

		while (itor.MoveNext())
		{
			// When several rows share a times value, the first one in dictionary enumeration order
			// wins.
			if (itor.Current.Times == time)
			{
				return itor.Current;
			}
		}

		return null;
	}

	/// <summary>
	/// 消耗为０的次数
	/// </summary>
	/// <returns></returns>
	public int GetFreeTime()
	{
		// Stays int.MinValue when no row has zero cost. For example, rows 1 and 2 costing 0 and
		// row 3 costing 50 give 2.
		int res = int.MinValue;
		var itor = datas.Values.GetEnumerator();
		while (itor.MoveNext())
		{
			if (itor.Current.Cost == 0)
			{
				res = itor.Current.Times > res ? itor.Current.Times : res;
			}
		}
		return res;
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
	/// 检查有没有指定internalId的内容
	/// </summary>
	/// <param name="internalId">Internal id.</param>
	public bool Contains(int internalId)
	{
		// Has no null check, unlike GetItem, so BuildDB must have run and Clear must not have been
		// called since.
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

	public DKArenaParticipateCost GetItem(int internalId)
	{
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}
		return null;
	}

	public DKArenaParticipateCost GetItem(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
