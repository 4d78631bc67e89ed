/*
 * Holds legend slot rows (an ID and a gold amount) parsed into maps by string ID and by internal
 * id. Clear sets both maps to null. After that, the int lookup returns null and GetTotalNum
 * returns 0, but the string lookup needs a fresh BuildDB first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LegendSlotInfo 
{
	public int internalId;	
	[Config(Name="id")]
	public string ID;
	[Config(Name="gold")]                    //当前炼金术能量开放炼金术插槽金币
	public int Gold;
}

public class ConfigLegendSlot
{
	Dictionary<string,LegendSlotInfo> datas;
	Dictionary<int,LegendSlotInfo> dicByUniqueId;	
	ConfigParse parse = new ConfigParse();

    public void Clear()
    {
        if (datas != null)
        {
            datas.Clear();
            datas = null;
        }
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
    }
	
	public void BuildDB(object res)
	{
		parse.Parse<LegendSlotInfo,string>(res as Hashtable,"ID",out datas, out dicByUniqueId);
	}  

    public LegendSlotInfo GetLegendSlotInfo(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

	public LegendSlotInfo GetLegendSlotInfo(string id)
	{
		if (datas.ContainsKey(id))
		{
			return datas[id];
		}
		return null;
	}

	/// <summary>
	/// Counts rows through the internal-id map, so it gives 0 before BuildDB or after Clear.
	/// </summary>
	public int GetTotalNum()
	{
        if (dicByUniqueId != null)
        {
            return dicByUniqueId.Count;
        }
        return 0;
	}
}
