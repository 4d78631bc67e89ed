/*
 * ConfigIAPFakePriceInfo is one price row with a base price plus cny and krw columns.
 * ConfigIAP_FakePrice parses these rows keyed by "id". Get returns null for unknown keys, because
 * TryGetValue leaves the out value at its default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigIAPFakePriceInfo
{
    public int internalId;
	[Config(Name = "id")]
	public string id;

	[Config(Name = "price")]
	public double price;

	[Config(Name = "cny")]
	public double cny;

    [Config(Name = "krw")]
    public double krw;
}

public class ConfigIAP_FakePrice
{
    private Dictionary<string, ConfigIAPFakePriceInfo> m_DataByID;
	private Dictionary<int, ConfigIAPFakePriceInfo> m_DataByInternalID;

	public void BuildDB(object result)
	{
		ConfigParse parse = new ConfigParse();
        // The generic arguments are inferred from the out dictionaries.
        parse.Parse(result as Hashtable, "id", out m_DataByID, out m_DataByInternalID);
	}
	
	public	ConfigIAPFakePriceInfo Get(string id)
    {
		ConfigIAPFakePriceInfo mIAPInfo;
        m_DataByID.TryGetValue(id, out mIAPInfo);
        return mIAPInfo;
    }

	public	ConfigIAPFakePriceInfo Get(int internalId)
	{
		ConfigIAPFakePriceInfo mIAPInfo;
        m_DataByInternalID.TryGetValue(internalId, out mIAPInfo);
		return mIAPInfo;
	}

	public void Clear()
	{
		// Nulling both dictionaries makes Get throw until BuildDB runs again.
		m_DataByID = null;
		m_DataByInternalID = null;
	}
}
