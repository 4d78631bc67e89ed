/*
 * Loads three dragon tables from parsed config hashtables and answers lookups over them: skill
 * groups, per-level skill rows, and tendency boosts. Each BuildDB passes the raw Hashtable to
 * ConfigParse, which fills a string-id dictionary and an internal-id dictionary, and then builds
 * extra lists or indexes from those rows, so BuildDB must run before any getter. The group checks
 * combine the level index with the player's dragon level, its dark and light points, and learned
 * skill data from DBManager. Clear releases the two parsed dictionaries, while the derived lists
 * and indexes keep their entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DB;
using UnityEngine;

/// <summary>
/// One row of the skill group table; comparing type against DARK decides which sorted list the
/// group is placed in.
/// </summary>
public class ConfigDragonSkillGroupInfo
{
	public int internalId;
	public static string DARK = "dark";
	public static string LIGHT = "light";
	
	[ConfigAttribute(Name = "id")]
	public string ID;
	
	[ConfigAttribute(Name = "type")]
	public string type;
	
	[ConfigAttribute(Name = "learn_method")]
	public int learn_method;
	
	[ConfigAttribute(Name = "pve_usable")]
	public bool pve_usable;
	
	[ConfigAttribute(Name = "pvp_attack_usable")]
	public bool pvp_attack_usable;
	
	[ConfigAttribute(Name = "defense_usable")]
	public bool defense_usable;
	
	[ConfigAttribute(Name = "gather_usable")]
	public bool gather_usable;
	
	[ConfigAttribute(Name = "localization_name")]
	public string localization_name;
	
	[ConfigAttribute(Name = "localization_description")]
	public string localization_description;
	
	[ConfigAttribute(Name = "image")]
	public string image;
	
	[ConfigAttribute(Name = "sort")]
	public int priority;
	
	[ConfigAttribute(Name = "no_artifact")]
	public int no_artifact;

	public string IconPath
	{ 
		get { return "Texture/Dragon/Skill/Icon/" + image; }
	}

	/// <summary>
	/// Maps a usage string to one of the four usable flags, e.g. "gather" returns gather_usable;
	/// any other string, null included, falls to default and returns false.
	/// </summary>
	public bool CanBeUsedAs(string usability)
	{
		switch (usability) 
		{
		case "attack_monster":
			return pve_usable;
		case "attack":
			return pvp_attack_usable;
		case "gather":
			return gather_usable;
		case "defend":
			return defense_usable;
		default:
			return false;
		}
	}
}

public class ConfigDragonSkillGroup
{
	private Dictionary<string, ConfigDragonSkillGroupInfo> datas;
	private Dictionary<int, ConfigDragonSkillGroupInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();
	/// <summary>
	/// skillGroups holds every group in parse order; darkSkills and lightSkills hold the same rows
	/// split by type and sorted by priority.
	/// </summary>
	private List<ConfigDragonSkillGroupInfo> skillGroups = new List<ConfigDragonSkillGroupInfo>();
	private List<ConfigDragonSkillGroupInfo> darkSkills = new List<ConfigDragonSkillGroupInfo>();
	private List<ConfigDragonSkillGroupInfo> lightSkills = new List<ConfigDragonSkillGroupInfo>();

	public void BuildDB(object res)
	{
		parse.Parse<ConfigDragonSkillGroupInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);

		foreach (var item in datas) 
		{
			skillGroups.Add(item.Value);
			// Only an exact "dark" type goes to darkSkills; every other value, including an empty
			// or missing type, goes to lightSkills.
			if (item.Value.type == ConfigDragonSkillGroupInfo.DARK)
			{
				darkSkills.Add (item.Value);
			}
			else
			{
				lightSkills.Add (item.Value);
			}
		}

		// Ascending by the sort column; List.Sort is not stable, so groups with equal priority may
		// come out in any relative order.
		darkSkills.Sort(CompareItem);
		lightSkills.Sort(CompareItem);
	}
	
	int CompareItem(ConfigDragonSkillGroupInfo a, ConfigDragonSkillGroupInfo b)
	{
		return a.priority.CompareTo(b.priority);
	}

	/// <summary>
	/// Lookup by internal id; returns null both before BuildDB and for an unknown id, since
	/// TryGetValue leaves item null on a miss.
	/// </summary>
	public ConfigDragonSkillGroupInfo GetDragonSkillGroupInfo(int internalId)
	{
		if (dicByUniqueId != null) 
		{
			ConfigDragonSkillGroupInfo item;
			dicByUniqueId.TryGetValue (internalId, out item);
			return item;
		}
		return null;
	}

	/// <summary>
	/// Resolves the skill's internal id to its main-table row, then uses that row's group_id as the
	/// group's internal id; null when the skill is unknown.
	/// </summary>
	public ConfigDragonSkillGroupInfo GetDragonSkillGroupBySkillId(int skillId)
	{
		ConfigDragonSkillMainInfo info = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo (skillId);
		return info != null ? ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo (info.group_id) : null;
	}
	
	/// <summary>
	/// Requires BuildDB to have run, because datas is read without a null check; an unknown string
	/// id returns null.
	/// </summary>
	public ConfigDragonSkillGroupInfo GetDragonSkillGroupInfo(string id)
	{
		if (datas.ContainsKey (id)) 
		{
			return datas[id];
		}
		return null;
	}

	/// <summary>
	/// Returns the cached sorted list itself, so a caller that changes it changes what later
	/// callers get.
	/// </summary>
	public List<ConfigDragonSkillGroupInfo> GetDarkDragonSkillGroupInfo()
	{
		return darkSkills;
	}

	public List<ConfigDragonSkillGroupInfo> GetLightDragonSkillGroupInfo()
	{
		return lightSkills;
	}

	/// <summary>
	/// A group counts as unlocked only when a dragon exists, the group row exists, and a learnable
	/// level-1 row exists whose req_dragon_level is at most the dragon's level; e.g. requirement 10
	/// with dragon level 12 returns true.
	/// </summary>
	public bool CheckDragonSkillGroupIsUnLock(int groupId)
	{
		if (PlayerData.inst.dragonData == null)
			return false;
		
		ConfigDragonSkillGroupInfo configInfo = ConfigManager.inst.DB_ConfigDragonSkillGroup.GetDragonSkillGroupInfo (groupId);
		if (configInfo == null)
			return false;

		// Level 1 is fetched with all=false, so a level-1 row with CanLearn false also makes the
		// group locked; a groupId missing from the level index throws there.
		ConfigDragonSkillMainInfo levelInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel (groupId, 1);
		if (levelInfo == null)
			return false;
		
		if (configInfo.learn_method == 1) // 前置技能是否已学习会影响表现
		{
			// For learn_method 1 the player must also already hold at least one skill of this
			// group in DBManager data before the level test applies.
			List<long> dbData = DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId (groupId);
			if (dbData == null || dbData.Count <= 0)
				return false;
			
			return levelInfo.req_dragon_level <= PlayerData.inst.dragonData.Level;
		}
		else
		{
			return levelInfo.req_dragon_level <= PlayerData.inst.dragonData.Level;
		}
	}

	/// <summary>
	/// Applies the same level-1 requirement test as the unlock check, without the group-row or
	/// learned-skill conditions.
	/// </summary>
	public bool IsDragonLevelSatisfied(int groupId, int LevelUpPara = 1)
	{
		if (PlayerData.inst.dragonData == null)
			return false;

		ConfigDragonSkillMainInfo levelInfo = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfoOfGrounpByLevel (groupId, 1);
		if (levelInfo == null)
			return false;
		
		return levelInfo.req_dragon_level <= PlayerData.inst.dragonData.Level;
	}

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
}

/// <summary>
/// One level of one skill group; group_id links to the group's internal id, and dark and light hold
/// the point requirements read by CheckCanUpgrade.
/// </summary>
public class ConfigDragonSkillMainInfo
{
	public int internalId;
	
	[ConfigAttribute(Name = "id")]
	public string ID;
	
	[ConfigAttribute(Name = "group_id")]
	public int group_id;
	
	[ConfigAttribute(Name = "level")]
	public int level;
	
	[ConfigAttribute(Name = "req_id")]
	public int req_id;
	
	[ConfigAttribute(Name = "req_dragon_level")]
	public int req_dragon_level;
	
	[ConfigAttribute(Name = "dark")]
	public int dark;
	
	[ConfigAttribute(Name = "light")]
	public int light;
	
	[ConfigAttribute(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits benefit;
	
	[ConfigAttribute(Name = "power")]
	public int power;

	[ConfigAttribute(Name = "is_learn")]
	public bool CanLearn;

	[ConfigAttribute(Name = "cost_item_id1")]
	public int item_id1;
	[ConfigAttribute(Name = "cost_item_count1")]
	public int item_count1;
	[ConfigAttribute(Name = "cost_item_id2")]
	public int item_id2;
	[ConfigAttribute(Name = "cost_item_count2")]
	public int item_count2;
	[ConfigAttribute(Name = "cost_item_id3")]
	public int item_id3;
	[ConfigAttribute(Name = "cost_item_count3")]
	public int item_count3;
}

public class ConfigDragonSkillMain 
{
	private Dictionary<string, ConfigDragonSkillMainInfo> datas;
	private Dictionary<int, ConfigDragonSkillMainInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();
	private List<ConfigDragonSkillMainInfo> dragonSkills = new List<ConfigDragonSkillMainInfo>();
	/// <summary>
	/// Group internal id, then level, then row; filled in BuildDB so level lookups need no scan
	/// over all skills.
	/// </summary>
	private Dictionary<int, Dictionary<int, ConfigDragonSkillMainInfo>> skillMainInfoListofGroup = new Dictionary<int, Dictionary<int, ConfigDragonSkillMainInfo>>();

	public List<ConfigDragonSkillMainInfo> DragonSkills
	{
		get { return dragonSkills; }
	}
	public void BuildDB(object res)
	{
		parse.Parse<ConfigDragonSkillMainInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);

		foreach (var item in datas) 
		{
			dragonSkills.Add(item.Value);
			if (!skillMainInfoListofGroup.ContainsKey(item.Value.group_id))
			{
				skillMainInfoListofGroup.Add(item.Value.group_id, new Dictionary<int, ConfigDragonSkillMainInfo>());
			}
			// Dictionary.Add throws ArgumentException when two rows share a group and level, so
			// each level must be unique within its group.
			skillMainInfoListofGroup[item.Value.group_id].Add (item.Value.level, item.Value);
		}
	}
	
	public ConfigDragonSkillMainInfo GetSkillMainInfo(int internalID)
	{
		ConfigDragonSkillMainInfo config;
		dicByUniqueId.TryGetValue(internalID, out config);
		return config;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a group with no rows.
	/// </summary>
	public Dictionary<int, ConfigDragonSkillMainInfo> GetSkillMainInfosofGroup(int groupID)
	{
		return skillMainInfoListofGroup[groupID];
	}
	/// <summary>
	/// With all false, a row whose CanLearn is false counts as absent and null is returned; with
	/// all true it is returned anyway. A level missing from the group also gives null, but a
	/// groupID missing from the index throws.
	/// </summary>
	public ConfigDragonSkillMainInfo GetSkillMainInfoOfGrounpByLevel(int groupID, int level, bool all = false)
	{
		if (skillMainInfoListofGroup[groupID].ContainsKey(level))
		{
			var item = skillMainInfoListofGroup[groupID][level];
			if (all) 
			{
				return item;
			}
			else
			{
				if (item.CanLearn)
				{
					return item;
				}
			}
		}
		return null;
	}

	public ConfigDragonSkillMainInfo GetCurrentMinLevSkillByGrounpId(int groupId)
	{
		return GetSkillMainInfoOfGrounpByLevel(groupId, 1);
	}
	
	/// <summary>
	/// Takes the player's learned skill ids for the group from DBManager, keeps the learnable rows,
	/// sorts them by level and returns the last one; e.g. learned levels 1, 3, 2 return the level 3
	/// row. Null when there is no data or no learnable entry.
	/// </summary>
	public ConfigDragonSkillMainInfo GetCurrentMaxLevSkillByGrounpId(int groupId)
	{
		List<long> skillIds = DBManager.inst.DB_DragonSkill.GetSkillDataByGroupId (groupId);
		if (skillIds == null)
			return null; 

		List<ConfigDragonSkillMainInfo> tempConfigInfo = new List<ConfigDragonSkillMainInfo>();

		for(int i = 0 ; i < skillIds.Count; i++)
		{
			int sid = (int)skillIds[i];
			ConfigDragonSkillMainInfo config = ConfigManager.inst.DB_ConfigDragonSkillMain.GetSkillMainInfo(sid);
			if(!config.CanLearn)
				continue;
			tempConfigInfo.Add(config);
		}
		
		tempConfigInfo.Sort(CompareByLevl);
		
		if(tempConfigInfo.Count>0)
			return tempConfigInfo[tempConfigInfo.Count-1];
		
		return null;
	}

	/// <summary>
	/// A skill is at max when level+1 is not found as a learnable row, so a next level marked not
	/// learnable also counts as max.
	/// </summary>
	public bool CheckIsMaxLev(int skillId)
	{
		ConfigDragonSkillMainInfo skillInfo = GetSkillMainInfo (skillId);
		ConfigDragonSkillMainInfo newSkillInfo = GetSkillMainInfoOfGrounpByLevel (skillInfo.group_id, skillInfo.level + 1);
		if (newSkillInfo == null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Dark cost is checked first, so when the next level has dark &gt; 0 its light value is
	/// ignored. E.g. dark 30 with DarkPoint 25 gives false; no cost set gives true; no next level
	/// gives false.
	/// </summary>
	public bool CheckCanUpgrade(int skillId)
	{
		ConfigDragonSkillMainInfo skillInfo = GetSkillMainInfo (skillId);
		ConfigDragonSkillMainInfo newSkillInfo = GetSkillMainInfoOfGrounpByLevel (skillInfo.group_id, skillInfo.level + 1);
		if (newSkillInfo == null)
		{
			return false;
		}
		
		if (newSkillInfo.dark > 0)
		{
			return newSkillInfo.dark <= PlayerData.inst.dragonData.DarkPoint;
		}
		else if (newSkillInfo.light > 0)
		{
			return newSkillInfo.light <= PlayerData.inst.dragonData.LightPoint;
		}
		else
		{
			return true;
		}
	}

	int CompareByLevl(ConfigDragonSkillMainInfo a,ConfigDragonSkillMainInfo b)
	{
		return a.level.CompareTo (b.level);
	}
	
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
}

/// <summary>
/// Boost row for one dragon tendency, keyed by the ids that GetTendencySkillID produces.
/// </summary>
public class ConfigDragonTendencyBoostInfo
{
	public int internalId;
	
	[ConfigAttribute(Name = "id")]
	public string ID;	
	
	[ConfigAttribute(Name = "light_boost")]
	public string light_boost;
	
	[ConfigAttribute(Name = "dark_boost")]
	public string dark_boost;
	
	[ConfigAttribute(Name = "localization")]
	public string localization;
	
	[ConfigAttribute(Name = "skill_description")]
	public string skill_description;
	
	[ConfigAttribute(Name = "icon")]
	public string icon;
	
	[ConfigAttribute(Name = "display_value")]
	public float display_value;
	
	[ConfigAttribute(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits Benefits;

	public string IconPath
	{
		get{return "Texture/Dragon/IndividualizedSkill/" + icon;}
	}
}

public class ConfigDragonTendencyBoost
{
	private Dictionary<string, ConfigDragonTendencyBoostInfo> datas;
	private Dictionary<int, ConfigDragonTendencyBoostInfo> dicByUniqueId;
	private ConfigParse parse = new ConfigParse();
	private List<ConfigDragonTendencyBoostInfo> dragonTendencyBoosts = new List<ConfigDragonTendencyBoostInfo>();
	
	public void BuildDB(object res)
	{
		parse.Parse<ConfigDragonTendencyBoostInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		
		foreach (var item in datas) 
		{
			dragonTendencyBoosts.Add(item.Value);
		}
	}
	
	/// <summary>
	/// Converts the tendency to its row id, then looks that id up; null when no row has it.
	/// </summary>
	public ConfigDragonTendencyBoostInfo GetData(DragonData.Tendency tendence)
	{
		ConfigDragonTendencyBoostInfo config;
		datas.TryGetValue(GetTendencySkillID(tendence), out config);
		return config;
	}
	
	/// <summary>
	/// Fixed mapping: pure and shine to light_1 and light_2, normal to normal, swift and ferocious
	/// to dark_1 and dark_2; any other value returns string.Empty.
	/// </summary>
	public string GetTendencySkillID(DragonData.Tendency tendence)
	{
		switch(tendence){
		case DragonData.Tendency.pure:
			return "light_1";
		case DragonData.Tendency.shine:
			return "light_2";
		case DragonData.Tendency.normal:
			return "normal";
		case DragonData.Tendency.swift:
			return "dark_1";
		case DragonData.Tendency.ferocious:
			return "dark_2";
		default:
			return string.Empty;
		}
	}
	
	public ConfigDragonTendencyBoostInfo Get(string id)
	{
		ConfigDragonTendencyBoostInfo config;
		datas.TryGetValue(id, out config);
		return config;
	}
	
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
}
