/*
 * Defines daily package config rows and a table indexed both by string id and by internal id.
 * BuildDB has ConfigParse fill both dictionaries from a config Hashtable, using the id column as
 * key. Get needs BuildDB to have run first: Clear empties both dictionaries and sets them to null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class IAPDailyPackageInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "type")]
    public int type;
    [Config(Name = "pay_id")]
    public string pay_id;
    [Config(Name = "discount")]
    public double discount;
    [Config(Name = "start_time")]
    public int start_time;
    [Config(Name = "end_time")]
    public int end_time;
    [Config(Name = "reward_group_id")]
    public string reward_group_id;
    [Config(Name = "sub_reward_group_id")]
    public string sub_reward_group_id;
}

public class ConfigIAP_DailyPackage
{
    private Dictionary<string, IAPDailyPackageInfo> m_DataByID;
    private Dictionary<int, IAPDailyPackageInfo> m_DataByInternalID;

    public void BuildDB(object result)
    {
        ConfigParse paser = new ConfigParse();
        paser.Parse<IAPDailyPackageInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
    }

    public IAPDailyPackageInfo Get(string id)
    {
        IAPDailyPackageInfo ret = null;
        // An unknown id returns null rather than throwing.
        m_DataByID.TryGetValue(id, out ret);
        return ret;
    }

    public IAPDailyPackageInfo Get(int internalId)
    {
        IAPDailyPackageInfo ret = null;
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
