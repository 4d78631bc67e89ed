/*
 * Defines sub-reward config rows whose Rewards column becomes a Reward object by custom parsing.
 * Rows are held in the same two-way lookup as the other daily package configs: built by
 * ConfigParse in BuildDB, looked up by string id or internal id, and released by Clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class IAPDailyPackageSubRewardsInfo
{
	public int internalId;
	[Config(Name = "id")]
	public string id;
    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;
}

public class ConfigIAP_DailyPackageSubRewards
{
	private Dictionary<string, IAPDailyPackageSubRewardsInfo> m_DataByID;
	private Dictionary<int, IAPDailyPackageSubRewardsInfo> m_DataByInternalID;
	
	public void BuildDB(object result)
	{
		ConfigParse paser = new ConfigParse();
		paser.Parse<IAPDailyPackageSubRewardsInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
	}
	
	public IAPDailyPackageSubRewardsInfo Get(string id)
	{
		IAPDailyPackageSubRewardsInfo ret = null;
		// An unknown id returns null.
		m_DataByID.TryGetValue(id, out ret);
		return ret;
	}

	public IAPDailyPackageSubRewardsInfo Get(int internalId)
	{
		IAPDailyPackageSubRewardsInfo ret = null;
		m_DataByInternalID.TryGetValue(internalId, out ret);
		return ret;
	}
	
	public void Clear()
	{
		if (m_DataByID != null)
		{
			m_DataByID.Clear();
			m_DataByID = null;
		}
		
		if (m_DataByInternalID != null)
		{
			m_DataByInternalID.Clear();
			m_DataByInternalID = null;
		}
	}
}
