/*
 * IAPPackageInfo is one purchasable package row with gold, bonus gold, a discount and reward group
 * ids. ConfigIAP_Package parses these rows keyed by "id". Get returns null for unknown keys and
 * throws after Clear, because Clear nulls both dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// IAP package类型
/// </summary>
public class IAPPackageInfo
{
	public int internalId;
	
	[Config(Name = "id")] 
	public string id;

    [Config(Name = "pay_id")] 
	public string pay_id;

    [Config(Name = "discount")]
    public double discount;
	
	[Config(Name = "times")]
	public int times;
	
	[Config(Name = "gold")]
    public long gold;

    [Config(Name = "reward_group_id")]
    public int reward_group_id;

    [Config(Name = "alliance_reward_group")]
    public int alliance_reward_group;

    [Config(Name = "bonus_gold")]
    public int bonus_gold;
	
	[Config(Name = "description")] 
	public string description;

	public string productId
	{
		get 
		{
			// Uses pay_id rather than id, so packages that share a pay id resolve to the same
			// store product. It returns an empty string when no platform row matches the running
			// platform.
			IAPPlatformInfo platformInfo = ConfigManager.inst.DB_IAPPlatform.Get(Application.platform, pay_id);
            if (platformInfo != null)
            {
                return platformInfo.product_id;
            }
			return string.Empty;
		}
	}
}

public class ConfigIAP_Package
{
	private Dictionary<string, IAPPackageInfo> m_DataByID;
	private Dictionary<int, IAPPackageInfo> m_DataByInternalID;

	public void BuildDB(object result)
	{
		ConfigParse parse = new ConfigParse();
		parse.Parse<IAPPackageInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
	}
	
	public IAPPackageInfo Get(string id)
    {
        IAPPackageInfo mIAPInfo;
        m_DataByID.TryGetValue(id, out mIAPInfo);
        return mIAPInfo;
    }
	public IAPPackageInfo Get(int internalID)
	{
		IAPPackageInfo mIAPInfo;
		m_DataByInternalID.TryGetValue (internalID, out mIAPInfo);
		return mIAPInfo;
	}
	
	public void Clear()
	{
		m_DataByID = null;
		m_DataByInternalID = null;
	}
}
