using System.Collections.Generic;
using System.Collections;

/// <summary>
/// This config is for Clickable help item for various aspect of the game
/// </summary>
public class HelpInfo
{
	public int internalId;
	
	/// <summary>
	//  Keyword id. Use key word id here to avoid conflict with other databases.
	/// </summary>
	[Config(Name = "id")]
	public string ID;

	/// <summary>
	/// The main title of the info
	/// </summary>
	[Config(Name = "title")]
	public string title;

	/// <summary>
	/// Information relevant to the title which players can access in-game
	/// </summary>
	[Config(Name = "description")]
	public string description;
}

public class ConfigHelp
{
	private Dictionary<string, HelpInfo> datas;
	private Dictionary<int, HelpInfo> dicByUniqueId;
		
	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		// Both maps come from the same parse; before BuildDB they are null and GetData throws.
		parse.Parse<HelpInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
		
	/// <summary>
	/// Empties the maps but keeps them, so later lookups return null.
	/// </summary>
	public void Clear()
	{
		if (null != datas)
			datas.Clear();
		if (null != dicByUniqueId)
			dicByUniqueId.Clear();
	}
	
	public HelpInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
			return datas[id];
		return null;
	}
	
	public HelpInfo GetData(int internalId)
	{
		if (dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
		return null;
	}
}
