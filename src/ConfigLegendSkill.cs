/*
 * Loads legend skill rows from a Hashtable into two maps: one keyed by string ID and one keyed by
 * internal integer id. Before parsing, it registers ParseDict under the key "ParseBenfits", so the
 * Benefits and OppBenefits columns of LegendSkillInfo become int-to-float maps. BuildDB must run
 * before any string lookup or GetNextLevel, since those read datas directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigLegendSkill {
	Dictionary<string, LegendSkillInfo> datas;
	Dictionary<int, LegendSkillInfo> dicByUniqueId;
	ConfigParse parse = new ConfigParse();
	
	/// <summary>
	/// Turns a Hashtable of numeric-text keys and values into a Dictionary&lt;int,float&gt;. Input
	/// that is not a Hashtable gives an empty map, and an entry is dropped when its key fails int
	/// parsing or its value fails float parsing; for example {"3":"0.5","x":"1"} gives {3:0.5}.
	/// </summary>
	public object ParseDict(object rs)
	{
		Hashtable table = rs as Hashtable;
		Dictionary<int,float> dic = new Dictionary<int, float>();
		if(null == table) return dic;
		var keys = table.Keys.GetEnumerator();
		while(keys.MoveNext())
		{
			string strKey = keys.Current.ToString();
			int key = -1;
			bool success = int.TryParse(strKey,out key);
			if(!success) continue;
			strKey = table[keys.Current].ToString();
			float value;
			success = float.TryParse(strKey,out value);
			if(!success) continue;
			// Add throws if two distinct string keys parse to the same int, such as "3" and "03".
			dic.Add(key,value);
		}
		return dic;
	}

    public void BuildDB(object res)
    {
		// The parser has to be registered before Parse runs, so that the custom columns can find
		// it by key.
		parse.AddParseFunc("ParseBenfits",ParseDict);
        parse.Parse<LegendSkillInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
    }
	/// <summary>
	/// Keeps id up to and including its last underscore and appends Level+1. For example, "fire_2"
	/// with Level 2 looks up "fire_3" and returns null if that row is absent. datas[id] throws if
	/// id itself is missing.
	/// </summary>
	public LegendSkillInfo GetNextLevel(string id,string type)
	{
		var info = datas[id];
		int index = id.LastIndexOf('_');
		string front = id.Substring(0,index+1);
		string key = front + (info.Level+1);
		if(datas.ContainsKey(key))
		{
			return datas[key];	
		}
		return null;
	}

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

    public LegendSkillInfo GetSkillInfo(int internalId)
    {
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }

    public LegendSkillInfo GetSkillInfo(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

}
