/*
 * Builds key/value game settings from a raw table whose "headers" list names the columns and whose
 * other entries are rows keyed by numeric internal id. Each row becomes a GameConfigInfo stored by
 * internal id, with a second map from its string id to that internal id, and is also registered
 * with ConfigManager. Builded becomes true only after a build that passed both input checks.
 */
using System.Collections.Generic;
using System.Collections;

public class ConfigGameConfig
{
	public bool Builded = false;
	public Dictionary<int, GameConfigInfo> datas;
	private Dictionary<string, int> dicByUniqueId;

	public ConfigGameConfig()
	{
		datas = new Dictionary<int, GameConfigInfo>();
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
		int col_value = ConfigManager.GetIndex(headers, "value");
		// Removed before the loop because changing a Hashtable while enumerating its keys throws;
		// this also alters the caller's table.
		objDict.Remove("headers");
		foreach (var key in objDict.Keys)
		{
			int internalId = 0;
			// Keys that do not parse as integers are skipped, so only numeric row keys become
			// settings.
			if (!int.TryParse(key.ToString(), out internalId))
            {
                continue;
            }
			ArrayList row = objDict[key] as ArrayList;
			if (row != null)
			{
				this.Add(new GameConfigInfo(
				internalId,
				ConfigManager.GetString(row,col_id),
				ConfigManager.GetString(row,col_value)
));
            }
        }
		this.Builded = true;
    }

	public Dictionary<int, GameConfigInfo>.ValueCollection Values {
		get { return this.datas.Values; }
	}
	
	/// <summary>
	/// A repeated internal id is ignored entirely; for a repeated string id, the first internal id
	/// keeps the mapping.
	/// </summary>
	private void Add(GameConfigInfo data)
	{
		if(!this.datas.ContainsKey(data.InternalID))
		{
			this.datas.Add(data.InternalID, data);
			if(!dicByUniqueId.ContainsKey(data.ID))
			{
				dicByUniqueId.Add(data.ID, data.InternalID);
			}
			ConfigManager.inst.AddData(data.InternalID,data);
		}
	}
	
	/// <summary>
	/// Clears datas and dicByUniqueId.
	/// </summary>
	public void Clear()
	{
		if (this.datas!= null) this.datas.Clear();
		if (this.dicByUniqueId != null) this.dicByUniqueId.Clear();
	}
	
	public GameConfigInfo GetData(int internalId)
    {
        if (datas.ContainsKey(internalId))
            return datas[internalId];

		return null;
	}
	
	/// <summary>
	/// Resolves the string id to an internal id, then reads datas; returns null for unknown ids.
	/// </summary>
	public GameConfigInfo GetData(string uniqueId){    
		if(!dicByUniqueId.ContainsKey(uniqueId)){
			return null;
		}
        return datas[dicByUniqueId[uniqueId]];
    }
}
