/*
 * Loads activity requirement rows, each with a priority, a unit and value pair, and a localization
 * key for its description. Rows are grouped per activity in two ways: a fresh scan in
 * GetCurrentRequirementInfo, or a cache built once in GetRequireByActivityMainID. Both give lists
 * in ascending Priority.
 */
using UnityEngine;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System;

public class ActivityRequirementInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "activity_id")]
	public int ActivityMainSubInfo_ID;

	[Config(Name = "priority")]
	public int Priority;
	
	[Config(Name = "requirement")]
	public string Requirement;
	
	[Config(Name = "req_param_1")]
	public int Unit;
	
	[Config(Name = "req_value_1")]
	public int ValueOneUnit;
	
	[Config(Name = "description")]
	public string DescriptionKey;


	public string Description
	{
		get
		{
			// Placeholder keys "1" and "2" carry Unit and ValueOneUnit into GetWithPara for the
			// localized text.
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("1", Unit.ToString());
			param.Add("2", ValueOneUnit.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(DescriptionKey, param);
		}
	}
}

public class ConfigActivityRequirement
{
	private Dictionary<string, ActivityRequirementInfo> datas;//所有的数据
	private Dictionary<int, ActivityRequirementInfo> dicByUniqueId; //所有数据的二级索引
	private Dictionary<int, List<ActivityRequirementInfo>> dicByActivityMainID;
	ConfigParse parse = new ConfigParse();
	
	public ConfigActivityRequirement()
	{
	}
	
	public void BuildDB(object res)
	{
		parse.Parse<ActivityRequirementInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	public ActivityRequirementInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}

	/// <summary>
	/// id must name a loaded ActivityMainSub row, because GetData returns null otherwise and
	/// reading its internalId then throws. Rows are matched against that row's internalId.
	/// </summary>
	public List<ActivityRequirementInfo> GetCurrentRequirementInfo(int id)
	{
		List<ActivityRequirementInfo> list = new List<ActivityRequirementInfo>();
		ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(id);

		foreach (var s in dicByUniqueId.Values)
		{
			if (s.ActivityMainSubInfo_ID == subInfo.internalId)
			{
				list.Add(s);
			}
		}

		list.Sort(new Comparison<ActivityRequirementInfo>(CompareItem));
		
		return list;
	}

	private int CompareItem(ActivityRequirementInfo a, ActivityRequirementInfo b)
	{
		return a.Priority.CompareTo(b.Priority);
	}
	
	public ActivityRequirementInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}

	/// <summary>
	/// Built on the first call from the rows loaded at that time and kept afterwards; a later
	/// BuildDB does not refresh it.
	/// </summary>
	public List<ActivityRequirementInfo> GetRequireByActivityMainID(int internalID)
	{
		if (dicByActivityMainID == null)
		{
			dicByActivityMainID = new Dictionary<int, List<ActivityRequirementInfo>>();
			foreach (var info in this.dicByUniqueId)
			{
				int mainId = info.Value.ActivityMainSubInfo_ID;
				if (!dicByActivityMainID.ContainsKey(mainId))
				{
					dicByActivityMainID.Add(mainId, new List<ActivityRequirementInfo>());
				}
				dicByActivityMainID[mainId].Add(info.Value);
				// Sorting after each add leaves every list in ascending Priority once the loop
				// ends.
				dicByActivityMainID[mainId].Sort((ActivityRequirementInfo x, ActivityRequirementInfo y) => (x.Priority.CompareTo(y.Priority)));
			}
		}

		// An internalID with no rows throws KeyNotFoundException rather than returning an empty
		// list.
		return dicByActivityMainID[internalID];
	}
}
