/*
 * IAPPlatformInfo links a pay id on a named platform to a store product id. ConfigIAP_Platform
 * parses these rows keyed by "id". The productId properties of the gold, month card and package
 * rows call Get(RuntimePlatform, pay_id), which turns the runtime platform into a name and then
 * scans for a matching row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAPPlatformInfo
{
	public int internalID;

    [Config(Name = "id")] 
	public string id;

	[Config(Name = "platform")] 
	public string platform;

    [Config(Name = "pay_id")] 
	public string pay_id;

    [Config(Name = "product_id")]
    public string product_id;
}

public class ConfigIAP_Platform
{
	private Dictionary<string, IAPPlatformInfo> m_DataByID;
	private Dictionary<int, IAPPlatformInfo> m_DataByInternalID;

	public void BuildDB(object result)
	{
		ConfigParse parse = new ConfigParse();
        parse.Parse<IAPPlatformInfo, string>(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
	}
	
    public IAPPlatformInfo Get(string id)
    {
        IAPPlatformInfo mIAPInfo;
        m_DataByID.TryGetValue(id, out mIAPInfo);
        return mIAPInfo;
    }

    public IAPPlatformInfo Get(string platform, string pay_id)
    {
        // Scans every row with no index. It returns the first row, in dictionary enumeration
        // order, whose platform and pay id both match, or null if none does.
        foreach (var e in m_DataByInternalID)
        {
            var info = e.Value;
            if (info.platform == platform && info.pay_id == pay_id)
            {
                return info;
            }
        }
        return null;
    }

    public IAPPlatformInfo Get(RuntimePlatform runtimePlatform, string pay_id)
    {
        var platformName = string.Empty;
        // Android uses a fixed platform name, and iPhone takes its name from
        // CustomDefine.GetIAPChannel(). Any other platform passes string.Empty on as the name.
        switch (runtimePlatform)
        {
            case RuntimePlatform.Android:
                platformName = "cn37";
                break;
            case RuntimePlatform.IPhonePlayer:
                platformName = CustomDefine.GetIAPChannel();
                break;
        }

        return Get(platformName, pay_id);
    }

    public List<IAPPlatformInfo> GetAll(string platformName)
    {
        // Returns a new list of rows whose platform equals platformName exactly. It is empty when
        // none match.
        List<IAPPlatformInfo> list = new List<IAPPlatformInfo>();

        foreach (var e in m_DataByID.Values)
        {
            if (e.platform == platformName)
            {
                list.Add(e);
            }

        }

        return list;
    }

    public IAPPlatformInfo Get(int internalID)
	{
		IAPPlatformInfo mIAPInfo;
		m_DataByInternalID.TryGetValue(internalID, out mIAPInfo);
		return mIAPInfo;
	}

	public void Clear()
	{
		m_DataByID = null;
		m_DataByInternalID = null;
	}
}
