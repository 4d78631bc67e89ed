/*
 * Picks a priority number for a key from the row whose level band holds the player's stronghold
 * level. BuildDB parses rows of nine named slots. ConfigActivityPriority.GetPriority selects a row
 * from PlayerData's stronghold level, then ActivityPriorityInfo.GetPriority turns the key into its
 * slot number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivityPriorityInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "start_level")]
	public int MinLevel;
	
	[Config(Name = "end_level")]
	public int MaxLevel;
	
	[Config(Name = "priority_1")]
	public string PriorityName1;
	
	[Config(Name = "priority_2")]
	public string PriorityName2;
	
	[Config(Name = "priority_3")]
	public string PriorityName3;
	
	[Config(Name = "priority_4")]
	public string PriorityName4;
	
	[Config(Name = "priority_5")]
	public string PriorityName5;
	
	[Config(Name = "priority_6")]
	public string PriorityName6;
	
	[Config(Name = "priority_7")]
	public string PriorityName7;
	
	[Config(Name = "priority_8")]
	public string PriorityName8;
	
	[Config(Name = "priority_9")]
	public string PriorityName9;
	
	/// <summary>
	/// Returns the 1-based number of the first slot equal to key, or 0 if none matches. If a name
	/// sits in two slots the lower number wins, and a null key matches the first null slot.
	/// </summary>
	public int GetPriority(string key)
	{
		int priority = 0;
		if (PriorityName1 == key)
		{
			priority = 1;
		}
		else if (PriorityName2 == key)
		{
			priority = 2;
		}
		else if (PriorityName3 == key)
		{
			priority = 3;
		}
		else if (PriorityName4 == key)
		{
			priority = 4;
		}
		else if (PriorityName5 == key)
		{
			priority = 5;
		}
		else if (PriorityName6 == key)
		{
			priority = 6;
		}
		else if (PriorityName7 == key)
		{
			priority = 7;
		}
		else if (PriorityName8 == key)
		{
			priority = 8;
		}
		else if (PriorityName9 == key)
		{
			priority = 9;
		}

		return priority;
	}
}

public class ConfigActivityPriority
{
	public Dictionary<string, ActivityPriorityInfo> datas;
	private Dictionary<int, ActivityPriorityInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();
	
	public ConfigActivityPriority()
	{
	}
	
	public void BuildDB(object res)
	{
		parse.Parse<ActivityPriorityInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	public int GetPriority(string key)
	{
		// With no rows there is no priority, so 0 is returned without reading player data.
		if (this.datas == null || this.datas.Count == 0)
		{
			return 0;
		}

		int level = PlayerData.inst.CityData.mStronghold.mLevel;
		ActivityPriorityInfo data = null;

		//可能配置表中最大level小于玩家升级level，必须兜底
		ActivityPriorityInfo lastData = null;
		int maxId = 0;

		// Dictionary order decides which row wins if bands overlap, because the first band holding
		// the level ends the loop. Rows seen before that point are checked for the largest
		// internalId.
		foreach (var v in datas.Values)
		{
			if (v.internalId > maxId)
			{
				maxId = v.internalId;
				lastData = v;
			}
			if (level >= v.MinLevel && level <= v.MaxLevel)
			{
				data = v;
				break;
			}
		}

		// Only reached after a full pass, so lastData is the row with the largest positive
		// internalId. Example: bands 1-10 and 11-20 with level 25 fall back to whichever of the
		// two has the larger internalId.
		if (data == null)
		{
			data = lastData;
		}

		return data.GetPriority(key);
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
	
	public bool Contains(int internalId)
	{
		return dicByUniqueId.ContainsKey(internalId);
	}
	
	public bool Contains(string id)
	{
		return datas.ContainsKey(id);
	}
	
	/// <summary>
	/// Unlike GetItem(string) and both Contains overloads, this returns null instead of throwing
	/// before BuildDB.
	/// </summary>
	public ActivityPriorityInfo GetItem(int internalId)
	{
		if (null != dicByUniqueId && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId[internalId];
		}
		return null;
	}
	
	public ActivityPriorityInfo GetItem(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
