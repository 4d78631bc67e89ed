/*
 * Loads purchasable gift types from a raw table with a "headers" list naming the columns and rows
 * keyed by numeric internal id. Each type has a string id, a store IAP id, the points it grants
 * and an icon. Each row is stored by internal id, indexed from its string id to that internal id,
 * and registered with ConfigManager.
 */
using UnityEngine;
using System.Collections;
using System;
using Hashtable = System.Collections.Hashtable;
using ArrayList = System.Collections.ArrayList;
using Type = System.Type;
using System.Collections.Generic;

public class Gift_TypeInfo
{
	public int internalId;
	/// <summary>
	/// 礼包id
	/// </summary>
	public string ID;
	/// <summary>
	/// 对应apple系统中的字符串  (返回charge.iap)
	/// </summary>
	public string IAP_ID;
	/// <summary>
	/// 可获得的积分
	/// </summary>
	public int Gift_Points;
	/// <summary>
	/// 图片
	/// </summary>
	public string Icon;
}

public class ConfigGift_Type
{
	public Dictionary<int, Gift_TypeInfo> datas;
	private Dictionary<string, int> dicByUniqueId;

	public ConfigGift_Type()
	{
		datas = new Dictionary<int, Gift_TypeInfo>();
		dicByUniqueId = new Dictionary<string, int>();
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
		int col_id = ConfigManager.GetIndex(headers, "id");
		int col_iap = ConfigManager.GetIndex(headers, "iap");
		int col_points = ConfigManager.GetIndex(headers, "gift_points");
		int col_image = ConfigManager.GetIndex(headers, "image");
		// Removed before the loop because a Hashtable cannot be changed while its keys are
		// enumerated; this also changes the caller's table.
		objDict.Remove("headers");
		foreach (var key in objDict.Keys)
		{
			Gift_TypeInfo data = new Gift_TypeInfo();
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
			data.ID = ConfigManager.GetString(row,col_id);
			data.IAP_ID = ConfigManager.GetString(row,col_iap);
			data.Gift_Points = ConfigManager.GetInt(row,col_points);
			data.Icon = ConfigManager.GetString(row,col_image);
			PushData(data.internalId,data.ID,data);
        }
    }

	public Dictionary<int, Gift_TypeInfo>.ValueCollection Values {
		get { return this.datas.Values; }
	}
	
	/// <summary>
	/// A repeated internal id drops the whole row. A repeated string id keeps its first internal
	/// id, so GetData(string) returns the first row stored with that id.
	/// </summary>
	private void PushData(int internalId, string uniqueId, Gift_TypeInfo data)
	{
		if(!this.datas.ContainsKey(internalId))
		{
			this.datas.Add(internalId, data);
			if(!dicByUniqueId.ContainsKey(uniqueId))
			{
				dicByUniqueId.Add(uniqueId, internalId);
			}
			ConfigManager.inst.AddData(internalId,data);
		}
	}

	/// <summary>
	/// Empties both maps but keeps them, so lookups afterwards return null rather than throwing.
	/// </summary>
	public void Clear()
	{
		if (this.datas!= null) this.datas.Clear();
		if (this.dicByUniqueId!= null) this.dicByUniqueId.Clear();
	}
	
	public Gift_TypeInfo GetData(int internalId)
    {
        if (datas.ContainsKey(internalId))
            return datas[internalId];

		return null;
	}
	
	/// <summary>
	/// Two-step lookup through dicByUniqueId into datas; returns null for an unknown id.
	/// </summary>
	public Gift_TypeInfo GetData(string uniqueId){    
		if(!dicByUniqueId.ContainsKey(uniqueId)){
			return null;
		}
        return datas[dicByUniqueId[uniqueId]];
    }
}
