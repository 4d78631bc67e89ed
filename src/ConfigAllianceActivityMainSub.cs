/*
 * Loads the alliance activity sub-table into rows that link to a parent alliance activity and
 * localize their name through Utils.XLAT. The rows are indexed by string ID and by int id.
 */
using UnityEngine;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;

public class AllianceActivitySubInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "alliance_activity_id")]
	public int ActivityMainID;
	
	[Config(Name = "name")]
	public string name;
	
	public string LocName
	{
		get
		{
			return Utils.XLAT(name);
		}
	}
}

public class ConfigAllianceActivityMainSub
{
	private Dictionary<string, AllianceActivitySubInfo> datas;//所有的数据
	private Dictionary<int, AllianceActivitySubInfo> dicByUniqueId; //所有数据的二级索引
	ConfigParse parse = new ConfigParse();
	
	public ConfigAllianceActivityMainSub()
	{
	}
	
	public void BuildDB(object res)
	{
		parse.Parse<AllianceActivitySubInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	/// <summary>
	/// BuildDB must have run, or dicByUniqueId is null and this throws; a miss returns null.
	/// </summary>
	public AllianceActivitySubInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}
	
	public AllianceActivitySubInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
