/*
 * Parses the roulette table and lists the rows with a non-empty id, sorted by numeric id. It sets
 * buildCasinoDataFlag once the list is filled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigCasinoRoulette
{
	Dictionary<string, CasinoRouletteInfo> datas;
	Dictionary<int, CasinoRouletteInfo> dicByUniqueId;
	private List<CasinoRouletteInfo> rouletteInfoList = new List<CasinoRouletteInfo>();

	/// <summary>
	/// Set to true by BuildDB so other code can check that roulette data is loaded; nothing here
	/// resets it.
	/// </summary>
	public bool buildCasinoDataFlag = false;

	public void BuildDB(object res)
	{
		var parse = new ConfigParse();
		parse.Parse<CasinoRouletteInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
		var itor = datas.Values.GetEnumerator();
		while (itor.MoveNext())
		{
			if (itor.Current == null)
			{
				continue;
			}
			if (!System.String.IsNullOrEmpty(itor.Current.id))
			{
				rouletteInfoList.Add(itor.Current);
			}
		}
		buildCasinoDataFlag = true;
		rouletteInfoList.Sort(SortByID);
	}

	public List<CasinoRouletteInfo> GetCasinoRouletteInfoList()
	{
		return rouletteInfoList;
	}

	public int SortByID(CasinoRouletteInfo a, CasinoRouletteInfo b)
	{
		// Ids are compared as integers, so "10" sorts after "9", and a non-numeric id makes
		// int.Parse throw.
		return int.Parse(a.id).CompareTo(int.Parse(b.id));
	}
}
