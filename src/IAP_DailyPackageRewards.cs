/*
 * Defines daily package reward config rows that map item id strings to amounts, and a table
 * indexing them by string id and by internal id. BuildDB has ConfigParse fill both dictionaries.
 * Get needs BuildDB to have run first, since Clear sets both dictionaries to null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class IAPDailyPackageRewardsInfo
{
    public int Internal_ID;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "Rewards")]
    public Dictionary<string, int> Rewards = new Dictionary<string, int>();

    /// <summary>
    /// Parses each key as an integer item id and pairs it with its amount; a non-numeric key makes
    /// int.Parse throw. Order follows the dictionary's enumeration.
    /// </summary>
    public List<Reward.RewardsValuePair> GetRewards()
    {
        List<Reward.RewardsValuePair> rewardItemList = new List<Reward.RewardsValuePair>();

        foreach (var item in Rewards)
        {
            rewardItemList.Add(new Reward.RewardsValuePair(int.Parse(item.Key), item.Value));
        }

        return rewardItemList;
    }
}

public class ConfigIAP_DailyPackageRewards
{
    private Dictionary<string, IAPDailyPackageRewardsInfo> m_DataByID;
    private Dictionary<int, IAPDailyPackageRewardsInfo> m_DataByInternalID;

    public void BuildDB(object result)
    {
        ConfigParse paser = new ConfigParse();
        paser.Parse<IAPDailyPackageRewardsInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
    }

    public IAPDailyPackageRewardsInfo Get(string id)
    {
        IAPDailyPackageRewardsInfo ret = null;
        m_DataByID.TryGetValue(id, out ret);
        return ret;
    }

    public IAPDailyPackageRewardsInfo Get(int internalId)
    {
        IAPDailyPackageRewardsInfo ret = null;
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
