/*
 * Loads the abyss mine table, with one row per mine level holding its inner and outer area,
 * picking rate and resource value, and serves lookups by string ID or integer key. BuildDB must
 * run first. After Clear both dictionaries are null and GetData throws until the next BuildDB.
 */
using System.Collections;
using System.Collections.Generic;

public class AbyssMineInfo
{
	public int internalId;
	[ConfigAttribute(Name = "id")]
	public string ID;
	[ConfigAttribute(Name = "lvl")]
	public int level;
	[ConfigAttribute(Name = "area_inside")]
	public int areaInside;
	[ConfigAttribute(Name = "area_outside")]
	public int areaOutside;
	[ConfigAttribute(Name = "pickingrate_s")]
	public float pickingRate;
	[ConfigAttribute(Name = "int_resource_value")]
	public int resourceValue;
}

public class ConfigAbyssMine
{
	public Dictionary<string, AbyssMineInfo> datas;
	private Dictionary<int, AbyssMineInfo> dicByUniqueId;
	
	public void BuildDB (object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<AbyssMineInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	public AbyssMineInfo GetData(int id)
	{
		// A missing key gives null rather than an exception.
		if(dicByUniqueId.ContainsKey(id))
			return dicByUniqueId[id];
		return null;
	}
	
	public AbyssMineInfo GetData(string id)
	{
		if(datas.ContainsKey(id))
			return datas[id];
		return null;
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
