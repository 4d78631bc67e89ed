/*
 * Builds lookup entries from a sheet Hashtable whose "headers" entry lists column names and whose
 * other entries map an internal id to a row array. Column positions come from
 * ConfigManager.GetIndex, so the columns can appear in any order. Each row becomes a LookupInfo
 * that is stored by internal id and by string id and is also passed to ConfigManager.inst.AddData.
 * The maps are created in the constructor, so lookups before BuildDB return null or false instead
 * of throwing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigLookup
{
	public const string SheetName = "lookup";

	public Dictionary<int, LookupInfo> datas;
	private Dictionary<string, LookupInfo> dicByUniqueId;
	
	public ConfigLookup()
	{
		datas = new Dictionary<int, LookupInfo>();
		this.dicByUniqueId = new Dictionary<string, LookupInfo>();
	}
	
	public void BuildDB(object res)
	{
		// Each input check logs and returns early, which leaves the maps as they were.
		if (res == null)
		{
			Debug.LogError(string.Format("Can't find json object {0}", ConfigLookup.SheetName + ".json"));
			return;
		}
		
		Hashtable resHashtable = res as Hashtable;
		
		if (resHashtable == null)
		{
			Debug.LogError(string.Format("JSON object {0} need to be a HashTable", ConfigLookup.SheetName + ".json"));
			return;
		}
		
		if (!resHashtable.ContainsKey("headers"))
		{
			Debug.LogError(string.Format("JSON object {0} need to have headers", ConfigLookup.SheetName + ".json"));
			return;
		}
		
		ArrayList headerList = resHashtable["headers"] as ArrayList;
		
		//Get column index according to the name of a column defined in some configure file.
		int columnIndex_ID = ConfigManager.GetIndex(headerList, "id");
		int columnIndex_TYPE = ConfigManager.GetIndex(headerList, "type");
		int columnIndex_LOC_ID = ConfigManager.GetIndex(headerList, "loc_id");
		int columnIndex_IMAGE = ConfigManager.GetIndex(headerList, "image");
		
		//Clean up headers info
		resHashtable.Remove("headers");

		//For every element, convert to definition data
		foreach (DictionaryEntry entry in resHashtable)
		{	
			ArrayList list = entry.Value as ArrayList;
			
			//This is header~ ignore
			if (list == null)
			{
				continue;
			}
			
			// Convert.ToInt32 throws if a row key is not numeric. The id, loc_id and image cells
			// use "as string", so a non-string cell becomes null; for the image, null is then
			// replaced by "icon_missing".
			LookupInfo data = new LookupInfo(Convert.ToInt32(entry.Key),                                   //internalID
			                                 list[columnIndex_ID] as string,                               //unique ID [0][0]
			                                 LookupInfo.TryParseLookupType(ConfigManager.GetString(list, columnIndex_TYPE)),  //type
			                                 list[columnIndex_LOC_ID] as string,                                              //loc_id
			                                 list[columnIndex_IMAGE] as string                                                //image
			                                 );
			
			PushData(data.InternalID, data.ID, data);
		}
	}
	
	/// <summary>
	/// The first row for an internal id wins, and a later row with the same internal id is dropped
	/// entirely, including the AddData call. A repeated string ID still gets stored by internal id
	/// and forwarded, but the string map keeps the first row.
	/// </summary>
	private void PushData(int internalID, string ID, LookupInfo data)
	{
		if (!datas.ContainsKey(internalID))
		{
			datas.Add(internalID, data);
			
			if (!dicByUniqueId.ContainsKey(ID))
			{
				dicByUniqueId.Add(ID, data);
			}
			
			//Let ConfigManager know this config sheet prepare ok
			ConfigManager.inst.AddData(internalID, data);
		}
	}

	/// <summary>
	/// Clear empties the maps without replacing them, so the indexers and Contains keep working and
	/// report misses.
	/// </summary>
	public void Clear()
	{
		if(datas != null)
		{
			datas.Clear();
		}
		if(dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
		}
	}

	public LookupInfo this[int internalID]
	{
		get
		{
			return GetData(internalID);
		}
	}

	public LookupInfo this[string ID]
	{
		get
		{
			return GetData(ID);
		}
	}
	
	public bool Contains(string ID)
	{
		return this.dicByUniqueId.ContainsKey(ID);
	}
	public bool Contains(int internalID)
	{
		return this.datas.ContainsKey(internalID);
	}

	public LookupInfo GetData(int internalId)
	{
		if (datas.ContainsKey(internalId))
		{
			return datas[internalId];
		}
		
		return null;
	}
	
	public LookupInfo GetData(string ID)
	{
		if (dicByUniqueId.ContainsKey(ID))
		{
			return dicByUniqueId[ID];
		}
		
		return null;
	}
	
	/// <summary>
	/// An unknown ID falls back to "icon_missing", the same placeholder that LookupInfo uses for an
	/// empty image.
	/// </summary>
	public string GetImage(string uniqueId)
	{
		LookupInfo data = GetData(uniqueId);
		
		if (data != null)
		{
			return data.Image;
		}

		return "icon_missing";
	}
}
