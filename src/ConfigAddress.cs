/*
 * Maps an internal id to the name of the table it belongs to, using the keyed entries loaded by
 * BuildDB, and offers checks for four table names.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigAddress
{
	private Dictionary<string, string> addresss = new Dictionary<string, string>();
	
	public ConfigAddress()
	{
	}
	
	public void BuildDB(object res)
	{
		Hashtable t = res as Hashtable;
		foreach (DictionaryEntry entry in t)
		{
			// The dictionary is not reset here, so a second BuildDB without Clear throws on the
			// first repeated key.
			addresss.Add(entry.Key.ToString(), entry.Value.ToString());
		}
	}
	
	public string GetConfigName(int interalID)
	{
		// Drops the last five digits and pads with five zeros: 1234567 gives "1200000", and 99999
		// gives "000000".
		string index = (interalID / 100000) + "00000";
		string address = string.Empty;
		if (!addresss.TryGetValue(index, out address))
		{
			address = string.Empty;
		}
		return address;
	}
	
	public bool IsBuilding(int internalID)
	{
		return GetConfigName(internalID).Equals("buildings");
	}
	
	public bool IsItem(int internalID)
	{
		return GetConfigName(internalID).Equals("itemlist");
	}
	
	public bool IsResearch(int internalID)
	{
		return GetConfigName(internalID).Equals("researches");
	}
	
	public bool IsBenefit(int internalID)
	{
		return GetConfigName(internalID).Equals("benefits");
	}
	
	public void Clear()
	{
		if (null != addresss)
		{
			addresss.Clear();
		}
	}
}
