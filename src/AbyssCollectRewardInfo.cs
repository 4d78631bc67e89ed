/*
 * Loads the abyss collection reward table and keeps it in three views: by string ID, by integer
 * key, and as a list ordered by NumReq. BuildDB must run before any lookup or list read. Clear
 * drops all three, and lookups then throw until BuildDB runs again.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class AbyssCollectRewardInfo
{
	public int internalId;
	[ConfigAttribute(Name = "id")]
	public string ID;
	[ConfigAttribute(Name = "num_req")]
	public int NumReq;
	[ConfigAttribute(Name = "Rewards", CustomParse = true, CustomType=typeof(Reward))] public Reward Rewards;
}

public class ConfigAbyssCollectReward
{
	public Dictionary<string, AbyssCollectRewardInfo> datas;
	private Dictionary<int, AbyssCollectRewardInfo> dicByUniqueId;
	private List<AbyssCollectRewardInfo> allCollectRewardInfo;

	public List<AbyssCollectRewardInfo> AllCollectRewardInfo
	{
		get { return allCollectRewardInfo; }
	}
	
	public void BuildDB (object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<AbyssCollectRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		allCollectRewardInfo = new List<AbyssCollectRewardInfo>();
		foreach(var kvp in dicByUniqueId)
		{
			allCollectRewardInfo.Add(kvp.Value);
		}
		// Sorts by ascending NumReq, so rows with 10, 5 and 20 come out as 5, 10, 20. List.Sort is
		// unstable, so rows with equal NumReq have no fixed order.
		allCollectRewardInfo.Sort(delegate (AbyssCollectRewardInfo x, AbyssCollectRewardInfo y) {return x.NumReq.CompareTo(y.NumReq);});
	}
	
	public AbyssCollectRewardInfo GetData(int id)
	{
		// An unknown key gives null rather than an exception.
		if(dicByUniqueId.ContainsKey(id))
			return dicByUniqueId[id];
		return null;
	}
	
	public AbyssCollectRewardInfo GetData(string id)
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
        if (allCollectRewardInfo != null)
        {
            allCollectRewardInfo.Clear();
            allCollectRewardInfo = null;
        }
	}
}
