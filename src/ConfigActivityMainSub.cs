/*
 * Maps the activity sub-table into ActivityMainSubInfo rows, each tied to a parent activity by
 * activity_id and showing its name through Utils.XLAT. Once BuildDB has run, rows can be found by
 * string ID and by int id.
 */
using UnityEngine;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;

public class ActivityMainSubInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "activity_id")]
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

public class ConfigActivityMainSub
{
	private Dictionary<string, ActivityMainSubInfo> datas;//所有的数据
	private Dictionary<int, ActivityMainSubInfo> dicByUniqueId; //所有数据的二级索引
	ConfigParse parse = new ConfigParse();
	
	public ConfigActivityMainSub()
	{
	}
	
	public void BuildDB(object res)
	{
		parse.Parse<ActivityMainSubInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	/// <summary>
	/// Returns null for an unknown id; BuildDB must run first.
	/// </summary>
	public ActivityMainSubInfo GetData(int id)
	{
		if (dicByUniqueId.ContainsKey(id))
		{
			return dicByUniqueId[id];
		}
		return null;
	}
	
	public ActivityMainSubInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}
}
