/*
 * Loads the abyss teleport price table, where each row prices an inclusive range of use counts. It
 * serves row lookups by key, and GetCost maps a use count to its gold cost. BuildDB must run
 * before either.
 */
using System.Collections;
using System.Collections.Generic;

public class AbyssTeleportInfo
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

public class ConfigAbyssTeleport
{
	public Dictionary<string, AbyssTeleportInfo> datas;
	private Dictionary<int, AbyssTeleportInfo> dicByUniqueId;

	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<AbyssTeleportInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	public AbyssTeleportInfo GetData(int id)
	{
		if(dicByUniqueId.ContainsKey(id))
			return dicByUniqueId[id];
		return null;
	}
	
	public AbyssTeleportInfo GetData(string id)
	{
		if(datas.ContainsKey(id))
			return datas[id];
		return null;
	}
	
	/// <summary>
	/// Returns the cost of the first row whose range holds times, ends included, or 0 if none does.
	/// If ranges overlap, which row wins depends on Dictionary enumeration order.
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
