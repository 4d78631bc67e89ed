/*
 * IAPGoldInfo is one gold purchase row. It derives an icon path, whether its extra gold applies
 * now, and its store product id. ConfigIAP_Gold parses the rows keyed by "id" and keeps a separate
 * array sorted by gold for listing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class IAPGoldInfo
{
    public int internalId;
	[Config(Name = "id")]
	public string id;

	[Config(Name = "gold")]
	public long gold;

	[Config(Name = "icon")]
    public string icon;
    [Config(Name = "type")]
    public int type;
    [Config(Name = "ex_gold")]
    public long ex_gold;

    [Config(Name = "tag")]
    public string tag;
    
    public string IconPath
    {
        get { return string.Format("Texture/ItemIcons/{0}", icon); }
    }

    public bool IsOverbalance
    {
        get
        {
            long last_buy_time, current_time;
            // The out order is current time first, then last purchase time.
            IAPStoreUtils.GetPurchaseStats(id, out current_time, out last_buy_time);

            // Type 1 allows the extra only before any purchase, and type 2 allows it once per
            // 86400-unit period of server time. Every other type depends only on ex_gold.
            switch (type)
            {
                //once
                case 1:
                    if (last_buy_time > 0)
                        return false;
                    break;
                //day
                case 2:
                    long currentServerTime = (long)NetServerTime.inst.ServerTimestamp;
                    // Rounds down to a multiple of 86400. For example, server time 90000 becomes
                    // 86400 with next_time 172800, so a purchase recorded anywhere in
                    // 86400..172800 blocks the extra.
                    currentServerTime = (currentServerTime / 86400) * 86400;
                    long next_time = (long)(currentServerTime + 86400);
                    if (currentServerTime <= last_buy_time && last_buy_time <= next_time)
                        return false;
                    break;

            }

            return ex_gold > 0;
        }
    }
    
    public string productId
    {
        get 
        {
            // Uses this row's id as the pay id for the current platform, and returns an empty
            // string when no platform row matches.
            IAPPlatformInfo platformInfo = ConfigManager.inst.DB_IAPPlatform.Get(Application.platform, id);
            if (platformInfo != null)
            {
                return platformInfo.product_id;
            }
            return string.Empty;
        }
    }
}

public class ConfigIAP_Gold
{
    private Dictionary<string, IAPGoldInfo> m_DataByID;
	private Dictionary<int, IAPGoldInfo> m_DataByInternalID;

    private IAPGoldInfo[] m_DataList;

    public void BuildDB(object result)
	{
		ConfigParse parse = new ConfigParse();
        parse.Parse(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);


        // A snapshot of the rows taken at build time, so it does not follow later changes to the
        // dictionaries.
        m_DataList = new IAPGoldInfo[m_DataByID.Count];
        m_DataByID.Values.CopyTo(m_DataList, 0);
        Array.Sort<IAPGoldInfo>(m_DataList, Compare);
	}
    public IAPGoldInfo[] GetDataList()
    {
        // Returns the internal array itself, so callers share it.
        return m_DataList;
    }
    private static int Compare(IAPGoldInfo x, IAPGoldInfo y)
    {
        // Sorts ascending by gold: 500 against 1200 gives -700, so 500 comes first. Array.Sort is
        // not stable, so rows with equal gold keep no fixed order.
        return (int)(x.gold - y.gold);
    }

	public	IAPGoldInfo Get(string id)
    {
		IAPGoldInfo mIAPInfo;
        m_DataByID.TryGetValue(id, out mIAPInfo);
        return mIAPInfo;
    }

	public	IAPGoldInfo Get(int internalId)
	{
		IAPGoldInfo mIAPInfo;
        m_DataByInternalID.TryGetValue(internalId, out mIAPInfo);
		return mIAPInfo;
	}

	public void Clear()
	{
		m_DataByID = null;
		m_DataByInternalID = null;
        m_DataList = null;
	}
}
