/*
 * Parses the festival table into a map keyed by string ID and a map keyed by internal id. After
 * parsing, it copies each entry's four reward id fields into that entry's innerItems array so
 * callers can index them. Lookups return null for unknown keys and need BuildDB to have run first.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This config is for main event configuration.(Event Active Configure)
/// </summary>
public class ConfigFestivalActives
{
	private Dictionary<string, FestivalInfo> datas;
	private Dictionary<int, FestivalInfo> dicByUniqueId;
	
	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<FestivalInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        foreach (var mFestivalInfo in datas.Values)
        {
            // innerItems is created with INNER_ITEM_MAX_COUNT (4) slots, so indices 0 through 3
            // fit exactly.
            mFestivalInfo.innerItems[0] = mFestivalInfo.innerItemId1;
            mFestivalInfo.innerItems[1] = mFestivalInfo.innerItemId2;
            mFestivalInfo.innerItems[2] = mFestivalInfo.innerItemId3;
            mFestivalInfo.innerItems[3] = mFestivalInfo.innerItemId4;
        }
	}
	
	/// <summary>
	/// Empties both maps but keeps them, so later lookups return null rather than throwing.
	/// </summary>
	public void Clear()
	{
		if (null != datas)
			datas.Clear();
		if (null != dicByUniqueId)
			dicByUniqueId.Clear();
	}
	
	public FestivalInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
			return datas[id];
		return null;
	}
	
	public FestivalInfo GetData(int internalId)
	{
		if (dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
		return null;
	}
}
