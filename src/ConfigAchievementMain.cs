/*
 * Holds the achievement table once parsed. BuildDB fills a string-keyed and an int-keyed
 * dictionary of AchievementMainInfo, GetData reads either one and returns null on a miss, and
 * Clear empties and drops both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigAchievementMain
{
	public Dictionary<string, AchievementMainInfo> datas;
	private Dictionary<int, AchievementMainInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();
	
	public ConfigAchievementMain()
	{
	}
	
	/// <summary>
	/// Must run before GetData, since both dictionaries stay null until then and after Clear.
	/// </summary>
	public void BuildDB(object res)
	{
		parse.Parse<AchievementMainInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}

	public AchievementMainInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}
	
	public AchievementMainInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
	
	public void Clear()
	{
		if (null != datas)
		{
			datas.Clear();
			datas = null;
		}
		
		if (null != dicByUniqueId)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
	}
}
