/*
 * Parses wonder package rows keyed by "id" into two lookup maps and a list ordered by the sort
 * column. The list is filled in BuildDB and returned by reference from GetAllWonderPackageInfo, so
 * callers hold the same instance that Clear empties.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class WonderPackageInfo
{
	public int internalId ;
	[Config(Name="id")]
	public string   id ;
	[Config(Name="sort")]
	public int      sort;
	[Config(Name="max_number")]
	public int      maxNumber;
	[Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
	public Reward reward;
	[Config(Name="name")]
	public string name;
	[Config(Name="icon")]
	public string icon;
}

public class ConfigWonderPackage {
	private Dictionary<string, WonderPackageInfo> datas;
	private Dictionary<int, WonderPackageInfo> dicByUniqueId;

	private List<WonderPackageInfo> wonderPackageList = new List<WonderPackageInfo>();

	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<WonderPackageInfo, string>(res as System.Collections.Hashtable, "id", out datas, out dicByUniqueId);
		
		// Rows with a null record or empty id stay in the maps but are left out of the list.
		foreach(var data in datas.Values)
		{
			if(data == null)
				continue;
			
			if(string.IsNullOrEmpty(data.id))
				continue;
			// Appends without clearing first, so rebuilding without Clear leaves the earlier rows
			// in the list as well.
			wonderPackageList.Add(data);
		}
		
		wonderPackageList.Sort(SortBySortOrder);
	}

	public List<WonderPackageInfo> GetAllWonderPackageInfo()
	{
		return wonderPackageList;
	}
	
	public WonderPackageInfo Get(int interalId)
	{
		if(dicByUniqueId.ContainsKey(interalId))
			return dicByUniqueId[interalId];
		return null;
	}
	
	public WonderPackageInfo Get(string id)
	{
		if(datas.ContainsKey(id))
			return datas[id];
		return null;
	}

	public int SortBySortOrder(WonderPackageInfo a, WonderPackageInfo b)
	{
		return a.sort.CompareTo(b.sort);
	}
		
	public void Clear()
	{
		// The maps are emptied but not nulled, so both Get overloads return null afterwards
		// instead of throwing.
		if(datas != null)
		{
			datas.Clear();
		}
		
		if(dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
		}
		
		if(wonderPackageList != null)
		{
			wonderPackageList.Clear();
		}
	}
}
