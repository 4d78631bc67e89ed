/*
 * Loads the achievement table and groups its rows by GroupID on demand. BuildDB parses the rows
 * with a ConfigParse kept for the object's lifetime and empties the group cache. The first
 * GetAchievementInfos call after that rebuilds the cache from every row, and each call returns the
 * requested group sorted by internalId. BuildDB must run before any lookup.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class AchievementInfo
{
    public int internalId;
    [ConfigAttribute(Name = "id")] public string ID;
    [ConfigAttribute(Name = "google_achievement")] public string GooglePlayGameId;
    [ConfigAttribute(Name = "group_id")] public int GroupID = -1;
    [ConfigAttribute(Name = "formula")] public string Formula = string.Empty;
    [ConfigAttribute(Name = "value")] public int Value = -1;
    [ConfigAttribute(Name = "reward_id_1")] public int Item_ID = -1;
    [ConfigAttribute(Name = "reward_value_1")] public int ItemCount = -1;
}

public class ConfigAchievement
{
    public Dictionary<string, AchievementInfo> datas;
    private Dictionary<int, AchievementInfo> dicByUniqueId;
    private ConfigParse parse = new ConfigParse();
    /// <summary>
    /// Filled lazily on the first GetAchievementInfos call and reset by BuildDB, so a reload
    /// regroups the new rows.
    /// </summary>
    private Dictionary<int, List<AchievementInfo>> group2Datas = new Dictionary<int, List<AchievementInfo>>();

    public void BuildDB(object res)
    {
        parse.Parse<AchievementInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        group2Datas.Clear();
    }

    public List<AchievementInfo> GetAchievementInfos(int groupId)
    {
        // A count of zero means the cache is not built yet, so a table with no rows is rescanned
        // on every call and yields nothing.
        if(group2Datas.Count == 0)
        {
            List<AchievementInfo> infos = new List<AchievementInfo>();
            foreach(AchievementInfo info in dicByUniqueId.Values)
            {
                // A row whose GroupID stays at its initial -1 is placed in group -1 like any other
                // ID.
                if (group2Datas.ContainsKey(info.GroupID))
                {
                    infos = group2Datas[info.GroupID];
                }
                else
                {
                    infos = new List<AchievementInfo>();
                    group2Datas.Add(info.GroupID, infos);
                }
                infos.Add(info);
            }
        }
        if(group2Datas.ContainsKey(groupId))
        {
            List<AchievementInfo> infos = group2Datas[groupId];
            // Sorts the cached list in place and returns that same list, so a caller that changes
            // it also changes the cache. An unknown groupId returns null.
            infos.Sort(OnCompare);
            return group2Datas[groupId];
        }
        
        return null;
    }

    private int OnCompare(AchievementInfo a, AchievementInfo b)
    {
        // Orders by internalId only; rows with equal values keep no fixed order.
        return a.internalId.CompareTo(b.internalId);
    }

	public AchievementInfo GetData(int id)
	{
		if(dicByUniqueId.ContainsKey(id))
			return dicByUniqueId[id];
		return null;
	}
	
	public AchievementInfo GetData(string id)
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
