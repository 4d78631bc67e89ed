/*
 * Loads the abyss speed-up price table, where each row gives a gold cost for an inclusive range of
 * use counts. It answers lookups by key, and by use count through GetCost.
 */
using System.Collections;
using System.Collections.Generic;

public class AbyssSpeedUpInfo
{
	public int internalId;
	[ConfigAttribute(Name = "id")]
	public string ID;
	[ConfigAttribute(Name = "times_min")]
	public int timesMin;
	[ConfigAttribute(Name = "times_max")]
	public int timesMax;
	[ConfigAttribute(Name = "gold_cost")]
	public int goldCost;
}

public class ConfigAbyssSpeedUp
{
	public Dictionary<string, AbyssSpeedUpInfo> datas;
	private Dictionary<int, AbyssSpeedUpInfo> dicByUniqueId;

	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<AbyssSpeedUpInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	public AbyssSpeedUpInfo GetData(int id)
	{
		if(dicByUniqueId.ContainsKey(id))
			return dicByUniqueId[id];
		return null;
	}
	
	public AbyssSpeedUpInfo GetData(string id)
	{
		if(datas.ContainsKey(id))
			return datas[id];
		return null;
	}
	
	/// <summary>
	/// Scans the rows and returns the goldCost of the first one whose timesMin to timesMax range
	/// contains times, with both ends inclusive. With rows 1 to 5 costing 10 and 6 to 10 costing
	/// 20, times 6 gives 20 and times 11 gives 0.
	/// </summary>
	public int GetCost (int times)
	{
		foreach(var kvp in datas)
		{
			var matching = kvp.Value;
			if(times >= matching.timesMin && times <= matching.timesMax)
			{
				return matching.goldCost;
			}
		}
		return 0;
	}
	
	public void Clear()
	{
		if (datas != null) {
			datas.Clear ();
			datas = null;
		}
		if (dicByUniqueId != null) {
			dicByUniqueId.Clear ();
			dicByUniqueId = null;
		}
	}
}
