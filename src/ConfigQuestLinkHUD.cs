/*
 * Maps each internal ID to a QuestLinkHUDInfo record built by ConfigParse from the "id", "type"
 * and "para" columns. BuildDB resets the parser first, then keys the result by the internalId
 * field; a lookup returns null when nothing is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestLinkHUDInfo
{
	public int internalId;
	[Config(Name="id")]
	public int ID;
	[Config(Name="type")]
	public string Type;
	[Config(Name="para")]
	public string Param;

	public string Description;
}

public class ConfigQuestLinkHUD
{
	public Dictionary<int, QuestLinkHUDInfo> internalId2Info;
	ConfigParse parse = new ConfigParse();
	public ConfigQuestLinkHUD()
	{
	}
	
	public void BuildDB(System.Object res)
	{
		parse.Clear();
		parse.Parse<QuestLinkHUDInfo, int>(res as Hashtable, "internalId", out internalId2Info);
	}

	public QuestLinkHUDInfo GetQuestLinkHudInfo(int internalId)
	{
		if(internalId2Info.ContainsKey(internalId))
		{
			return internalId2Info[internalId];
		}
		return null;
	}
}
