/*
 * Parses month card rows keyed by "id" into a string-keyed dictionary and a long-keyed one. Before
 * BuildDB or after Clear, both are null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ConfigIAPMonthCard
{
	private Dictionary<string, IAPMonthCardInfo> datas;
	private Dictionary<long, IAPMonthCardInfo> dicByUniqueId;

	private ConfigParse parse = new ConfigParse();
	
	public void BuildDB(object res)
	{
        parse.Parse<IAPMonthCardInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
	}
	
	public void Clear ()
	{
		if (datas != null) {
			datas.Clear ();
			datas = null;
		}
		
		if (dicByUniqueId != null)  {
			dicByUniqueId.Clear();
			dicByUniqueId = null;
		}
	}

	public IAPMonthCardInfo GetIAPMonthCardInfo(long internalId)
	{
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
		{
			return dicByUniqueId [internalId];
		}

		return null;
	}
	
	public IAPMonthCardInfo GetIAPMonthCardInfo (string id)
	{
		// This has no null check on datas, so after Clear it throws rather than returning null.
		if (datas.ContainsKey (id)) {
			return datas [id];
		}
		
		return null;
	}

	/// <summary>
	/// Returns the live dictionary rather than a copy, so changes made by callers alter the store.
	/// It is null after Clear.
	/// </summary>
	public Dictionary<long, IAPMonthCardInfo> GetAllIAPMonthCard()
	{
		return dicByUniqueId;
	}
}
