/*
 * Parses tower rows into maps by string ID and internal id. It then groups the rows by type into
 * lists ordered by ascending reqHeroPower, using LegendTowerInfo.CompareTo. GetDataByPowerAndType
 * scans one of these lists from the top to find the highest tier whose requirement lies below a
 * given power. Clear empties the maps but keeps them, so later lookups miss rather than hitting
 * null.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LegendTowerInfo : IComparable<LegendTowerInfo>
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public string type;
    [Config(Name = "level")]
    public int level;
    [Config(Name = "req_hero_power")]
    public int reqHeroPower;
    [Config(Name= "req_id_1")]
	public int reqBuildingId1;
    [Config(Name = "req_value_1")]
	public int reqBuildingLevel1;
    [Config(Name = "req_id_2")]
	public int reqBuildingId2;
    [Config(Name = "req_value_2")]
    public int reqBUidlingLevel2;
    [Config(Name = "benefit_id_1")]
    public int benefitId1;
    [Config(Name = "benefit_value_1")]
    public float benefitValue1;
    [Config(Name = "benefit_id_2")]
    public int benefitId2;
    [Config(Name = "benefit_value_2")]
    public float benefitValue2;
    [Config(Name = "benefit_id_3")]
    public int benefitId3;
    [Config(Name = "benefit_value_3")]
    public float benefitValue3;
    /// <summary>
    /// Orders by required hero power only. List.Sort is not stable, so rows with equal power end up
    /// in an unspecified relative order.
    /// </summary>
    public int CompareTo(LegendTowerInfo other)
    {
        return reqHeroPower.CompareTo(other.reqHeroPower);   
    }
}

public class ConfigLegendTower
{
	Dictionary<string, LegendTowerInfo> datas;
	Dictionary<int, LegendTowerInfo> dicByUniqueId;
    Dictionary<string, List<LegendTowerInfo>> towerList;
    public void BuildDB(object res)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<LegendTowerInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        // towerList is rebuilt from the parsed rows on every build, grouped by type in ascending order.
        towerList = new Dictionary<string, List<LegendTowerInfo>>();
        foreach (LegendTowerInfo info in datas.Values)
        {
            if (!towerList.ContainsKey(info.type))
            {
                towerList[info.type] = new List<LegendTowerInfo>();
            }
            towerList[info.type].Add(info);
        }
        foreach (List<LegendTowerInfo> list in towerList.Values)
        {
            list.Sort();
        }
	}
    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown id instead of returning null.
    /// </summary>
    public LegendTowerInfo GetData(string id)
    {
        return datas[id];
    }
	
	public LegendTowerInfo GetData(int internalId)
	{
		return dicByUniqueId[internalId];
	}
    
    public LegendTowerInfo GetDataByPowerAndType(string towerType, int power)
    {
        if (towerList.ContainsKey(towerType))
        {
            List<LegendTowerInfo> towerData = towerList[towerType];
            // Walks from the highest requirement down, and the first row whose requirement is
            // strictly below power wins. With requirements 0, 100 and 250 and power 100, the row
            // at 0 is returned, because 100 is not below 100. The result is null for an unknown
            // type or when no row qualifies.
            for (int i = towerData.Count - 1; i >= 0; i--)
            {
                if (towerData[i].reqHeroPower < power)
                {
                    return towerData[i];
                }
            }
        }
        return null;
    }

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
        }
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
        }
        if (towerList != null)
        {
            towerList.Clear();
        }
    }

}
