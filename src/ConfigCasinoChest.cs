/*
 * Parses the casino chest table and collects every row that has a non-empty id into a list sorted
 * by numeric id. Callers read rows by internalId or by position in that list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigCasinoChest
{
	Dictionary<string, CasinoChestInfo> datas;
	Dictionary<int, CasinoChestInfo> dicByUniqueId;

	/// <summary>
	/// BuildDB only appends to this list and never empties it.
	/// </summary>
	private List<CasinoChestInfo> chestInfoList = new List<CasinoChestInfo>();

	public void BuildDB(object res)
	{
		var parse = new ConfigParse();
		parse.Parse<CasinoChestInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
		var itor = datas.Values.GetEnumerator();
		while (itor.MoveNext())
		{
			if (itor.Current == null)
			{
				continue;
			}
			if (!System.String.IsNullOrEmpty(itor.Current.id))
			{
				chestInfoList.Add(itor.Current);
			}
		}
		// SortByID compares ids as integers, so "10" comes after "9", unlike string order.
		chestInfoList.Sort(SortByID);
	}

	public List<CasinoChestInfo> GetCasinoChestInfoList()
	{
		return chestInfoList;
	}

	/// <summary>
	/// 通过internalId获得宝箱数据
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="internalId">Internal identifier.</param>
	public CasinoChestInfo GetItem(int internalId)
	{
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}
		return null;
	}

	/// <summary>
	/// Gets the itembyindex.
	/// </summary>
	/// <returns>The itembyindex.</returns>
	public CasinoChestInfo GetItemByIndex(int index)
	{
		// An index outside the list makes the indexer throw ArgumentOutOfRangeException before the
		// null test is reached.
		if (chestInfoList[index] != null)
		{
			return chestInfoList[index];
		}
		return null;
	}

	public int SortByID(CasinoChestInfo a, CasinoChestInfo b)
	{
		// int.Parse throws FormatException for any id that is not numeric.
		return int.Parse(a.id).CompareTo(int.Parse(b.id));
	}
}
