/*
 * Three rural tables: blocks with unlock costs and building slots, building limits per stronghold
 * level, and plot unlock requirements. Each table is filled by ConfigParse from attributed fields,
 * and two of them add a second pass. ConfigRuralBlock splits each slot string into integers and
 * indexes blocks by required level. ConfigRuralBuildingLimit builds a name-to-limit dictionary per
 * level and, on each query, reads the current stronghold level from CityManager.inst.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class RuralBlockInfo
{
    public int internalId;
    [Config(Name="id")]
    public string ID;
    [Config(Name = "level")]
    public int reqLevel;
    [Config(Name = "food")]
    public long reqFood;
    [Config(Name = "wood")]
    public long reqWood;
    [Config(Name = "ore")]
    public long reqOre;
    [Config(Name = "silver")]
    public long reqSilver;
    [Config(Name="building_slot")]
    public string bSlot;
	/// <summary>
	/// Filled by ParseSlots from bSlot; it is not read from a column directly.
	/// </summary>
	public List<int> slots = new List<int>(5);
}

public class ConfigRuralBlock
{
    private Dictionary<string, RuralBlockInfo> datas;
    private Dictionary<int, RuralBlockInfo> dicByUniqueId;
    /// <summary>
    /// Holds one block per required stronghold level, namely the first one met while enumerating by
    /// internal ID.
    /// </summary>
    private Dictionary<int, RuralBlockInfo>lev2Data;
    private ConfigParse parse = new ConfigParse();
    public ConfigRuralBlock()
    {

    }
    
    public void BuildDB(System.Object res)
    {
        parse.Parse<RuralBlockInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        // ParseSlots must run after Parse because it walks the datas map that Parse has just
        // produced.
        ParseSlots();
        lev2Data = new Dictionary<int,RuralBlockInfo>();
        // If several blocks share a reqLevel, which one is kept depends on the enumeration order
        // of dicByUniqueId.
        Dictionary<int, RuralBlockInfo>.KeyCollection.Enumerator data = dicByUniqueId.Keys.GetEnumerator();
        while (data.MoveNext())
        {
            RuralBlockInfo info = dicByUniqueId[data.Current];
            if (!lev2Data.ContainsKey(info.reqLevel))
                lev2Data.Add(info.reqLevel, info);
        }
    }

    public RuralBlockInfo GetDataByStrongholdLev(int level)
    {
        if (lev2Data.ContainsKey(level))
            return lev2Data[level];
        else
            return null;
    }
    public RuralBlockInfo GetData(int internalId)
    {
        if (dicByUniqueId.ContainsKey(internalId))
            return dicByUniqueId[internalId];
        return null;
    }

    public RuralBlockInfo GetData(string ID)
    {
        if (datas.ContainsKey(ID))
            return datas[ID];
        return null;
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }
	/// <summary>
	/// bSlot must be a comma list of integers: "1,2,3" gives [1,2,3], while a blank or non-numeric
	/// entry makes int.Parse throw and stops the load.
	/// </summary>
	void ParseSlots()
	{
		Dictionary<string, RuralBlockInfo>.Enumerator data = datas.GetEnumerator();
		while (data.MoveNext())
		{
			List<int> tmp = data.Current.Value.slots;
			// The list is cleared first so that running BuildDB again replaces the slots rather
			// than appending to them.
			tmp.Clear();
			string slots = data.Current.Value.bSlot;
			string[] sets = slots.Split(new char[] { ',' });
			foreach (string st in sets)
			{
				tmp.Add(int.Parse(st));
			}
		}
	}
}

public class ConfigRuralBuildingLimitInfo
{
    [Config(Name = "stronghold_level")]
    public int strongHoldLevel;
    //建造数量限制
    [Config(Name = "farm_num")]
    public int farm_num;
    [Config(Name = "lumber_mill_num")]
    public int lumber_mill_num;
    [Config(Name = "mine_num")]
    public int mine_num;
    [Config(Name = "house_num")]
    public int house_num;
    [Config(Name = "military_tent_num")]
    public int military_tent_num;
	[Config(Name = "hospital_num")]
	public int hospital_num;

	public Dictionary<string, int> limitDic = new Dictionary<string,int>();
	/// <summary>
	/// Uses Add, so it may run only once per record; BuildDB calls it once right after parsing.
	/// </summary>
	public void BuildLimitDic()
	{
		limitDic.Add("farm", farm_num);
		limitDic.Add("lumber_mill", lumber_mill_num);
		limitDic.Add("mine", mine_num);
		limitDic.Add("house", house_num);
		limitDic.Add("military_tent", military_tent_num);
		limitDic.Add("hospital", hospital_num);
	}
}

public class ConfigRuralBuildingLimit
{
	Dictionary<int, ConfigRuralBuildingLimitInfo> levelLimitMap = new Dictionary<int,ConfigRuralBuildingLimitInfo>();
	ConfigParse parse = new ConfigParse();

	public ConfigRuralBuildingLimit(){}

	public void BuildDB(System.Object res)
	{
		// Records are keyed by their stronghold_level value, one limit set per level.
		parse.Parse<ConfigRuralBuildingLimitInfo, int>(res as Hashtable, "strongHoldLevel", out levelLimitMap);
		foreach(var kvp in levelLimitMap)
		{
			kvp.Value.BuildLimitDic();
		}
	}

	public int GetBuildingLimit(string buildingType)
	{
		// The limit is chosen by the player's highest stronghold level; that level must exist in
		// the map or the indexer throws KeyNotFoundException.
		int lvl = CityManager.inst.GetHighestBuildingLevelFor("stronghold");
		ConfigRuralBuildingLimitInfo info = levelLimitMap[lvl];
		if(info.limitDic.ContainsKey(buildingType))
		{
			return info.limitDic[buildingType];
		}
		// Building types other than the six named in BuildLimitDic default to a limit of 1.
		return 1;
	}
	public void Clear()
	{
		if(levelLimitMap != null)
		{
			levelLimitMap.Clear();
		}
	}

}

public class RuralPlotsUnlockInfo
{
	public int internalId;
	[Config(Name="id")]
	public string id;
	[Config(Name="req_item")]
	public long req_item;
	[Config(Name="req_value")]
	public int req_value;
}

public class ConfigRuralPlotsUnlock
{
	private Dictionary<string, RuralPlotsUnlockInfo> datas;
	private Dictionary<int, RuralPlotsUnlockInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();
	public ConfigRuralPlotsUnlock()
	{
		
	}
	
	public void BuildDB(System.Object res)
	{
		// Keyed by the "id" string field, with a second map by internal ID.
		parse.Parse<RuralPlotsUnlockInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);

	}
	
	public RuralPlotsUnlockInfo GetData(int internalId)
	{
		if (dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
		return null;
	}
	
	public RuralPlotsUnlockInfo GetData(string ID)
	{
		if (datas.ContainsKey(ID))
			return datas[ID];
		return null;
	}
	
	public void Clear()
	{
		if (datas != null)
		{
			datas.Clear();
			datas = null;
		}
		if (dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
	}
}
