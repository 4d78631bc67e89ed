/*
 * Loads gift levels from a raw table whose "headers" list names the columns and whose other
 * entries are rows keyed by numeric internal id. Each level pairs a level number with the
 * cumulative points needed to unlock it. Rows go into datas by internal id and are registered with
 * ConfigManager, and level lookups scan datas for a matching Gift_Level.
 */
using UnityEngine;
using System;
using Hashtable = System.Collections.Hashtable;
using ArrayList = System.Collections.ArrayList;
using Type = System.Type;
using System.Collections.Generic;

public class Gift_LevelInfo
{
	public int internalId;
	/// <summary>
	/// 礼包等级
	/// </summary>
	public int Gift_Level;
	/// <summary>
	/// 解锁等级所需要的累积积分
	/// </summary>
	public int Total_Gift_Value;
}

public class ConfigGift_Level
{
	public Dictionary<int, Gift_LevelInfo> datas;

	public ConfigGift_Level()
	{
		datas = new Dictionary<int, Gift_LevelInfo>();
    }
	
	public void BuildDB(object res)
	{
        Hashtable objDict = res as Hashtable;
		if(objDict == null)
		{
			D.error("The Config({0}) load error ; res is not a hashtable or not exsit",this.GetType());
            return;
        }
		ArrayList headers = objDict["headers"] as ArrayList;
		if(headers == null)
		{
			D.error("The Config({0}) load error ; headers is not a hashtable or not exsit",this.GetType());
            return;
        }
		int col_gift_level = ConfigManager.GetIndex(headers, "gift_level");
		int col_total_gift_value = ConfigManager.GetIndex(headers, "total_gift_value");
		// Taken out before enumeration because changing a Hashtable while iterating over it
		// throws; the caller's table loses this entry.
		objDict.Remove("headers");
		foreach (var key in objDict.Keys)
		{
			Gift_LevelInfo data = new Gift_LevelInfo();
			// The key is parsed straight into the new object; keys that are not integers skip the
			// row.
			if (!int.TryParse(key.ToString(), out data.internalId))
            {
                continue;
            }
			ArrayList row = objDict[key] as ArrayList;
			
			if (row == null)
            {
                continue;
            }
			data.Gift_Level = ConfigManager.GetInt(row,col_gift_level);
			data.Total_Gift_Value = ConfigManager.GetInt(row,col_total_gift_value);
			PushData(data.internalId,data);
        }
    }

	public Dictionary<int, Gift_LevelInfo>.ValueCollection Values {
		get { return this.datas.Values; }
	}
	
	/// <summary>
	/// For a repeated internal id, the first row is kept and later ones are neither stored nor
	/// registered.
	/// </summary>
	private void PushData(int internalId, Gift_LevelInfo data)
	{
		if(!this.datas.ContainsKey(internalId))
		{
			this.datas.Add(internalId, data);
			ConfigManager.inst.AddData(internalId,data);
		}
	}

	public void Clear()
	{
		if (this.datas!= null) this.datas.Clear();
	}
	
	public Gift_LevelInfo GetData(int internalId)
    {
        if (datas.ContainsKey(internalId))
            return datas[internalId];

		return null;
	}
	
	public Gift_LevelInfo GetDataByLevel(int level)
	{
		// Linear scan; when two rows share a level, which one is returned depends on dictionary
		// order.
		foreach(KeyValuePair<int,Gift_LevelInfo> item in datas)
		{
			if (item.Value.Gift_Level == level)
			{
				return item.Value;
			}
		}
		return null;
	}
	
	/// <summary>
	/// 根据当前积分得到当前等级
	/// </summary>
	public int GetLevelByPoints(int points)
	{
		// Checks levels 1 through datas.Count in turn and returns the level before the first whose
		// threshold exceeds points. Example with thresholds 0, 100, 300 for levels 1 to 3: 150
		// passes levels 1 and 2, fails level 3 and returns 2; 500 passes every level and returns
		// 3. Points below level 1's threshold return 0. Level numbers with no row are passed over,
		// and each check rescans datas.
		int max = datas.Count;
		int level = 1;
		
		for (int i = 0; i < max; i++)
		{
			Gift_LevelInfo info = GetDataByLevel(level);
			if (info != null)
			{
				if ( points < info.Total_Gift_Value )
					return Math.Max(0, level - 1);
			}
			level ++;
		}
		
		return max;
	}
}
