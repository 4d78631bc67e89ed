/*
 * Maps exchangeable festival rewards by string ID and by internal id. Each reward has an item id
 * and amount, a cost and a minimum level. BuildDB only parses the table, and lookups return null
 * for unknown keys.
 */
using System.Collections.Generic;
using System.Collections;

public class FestivalExchangeRewardInfo
{
	public int internalId;
	
	[Config(Name = "id")]
	public string ID;
	
	[Config(Name = "type")]
	public string type;
	
	[Config(Name = "item_reward_id")]
	public int itemRewardId;
	
	[Config(Name = "item_reward_value")]
	public int itemRewardValue;
	
	[Config(Name = "cost")]
	public int cost;
	
	[Config(Name = "min_level")]
	public int minLevel;
}

/// <summary>
/// This config is for event exchange item configuration.(Festival Exchange Item)
/// </summary>
public class ConfigFestivalExchangeReward
{
	public Dictionary<string, FestivalExchangeRewardInfo> datas;
	private Dictionary<int, FestivalExchangeRewardInfo> dicByUniqueId;
		
	public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<FestivalExchangeRewardInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
	}
	
	public FestivalExchangeRewardInfo GetData(string id)
	{
		if (datas.ContainsKey(id))
			return datas[id];
		return null;
	}
	
	public FestivalExchangeRewardInfo GetData(int internalId)
	{
		if (dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
		return null;
	}
	
	/// <summary>
	/// Nulls both maps, so any GetData call before the next BuildDB throws NullReferenceException.
	/// </summary>
	public void Clear()
	{
		datas = null;
		dicByUniqueId = null;
	}
}
