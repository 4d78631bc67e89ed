/*
 * Loads the skill enhance table, where each row names a target enhance level, the item and amount
 * it takes, and the effect it gives. If the resource is not a Hashtable, BuildDB logs an error and
 * returns, leaving both dictionaries as they were. GetByStarLevel scans every row and returns one
 * whose TargetEnhanceLevel matches, or null.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using I2.Loc;

public class DragonSkillEnhanceInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;
    [Config(Name = "target_enhance_level")]
    public int TargetEnhanceLevel;
    [Config(Name = "item_id")]
    public int ItemId;
    [Config(Name = "item_value")]
    public int ItemCount;
    [Config(Name = "enhance_effect")]
    public float EnhanceEffect;
}

public class ConfigDragonSkillEnhance
{
	Dictionary<string, DragonSkillEnhanceInfo> _dataByKey;
	Dictionary<int, DragonSkillEnhanceInfo> _dataByInternalid;

	public void BuildDB (object res)
	{
		ConfigParse parse = new ConfigParse();

		var data= res as Hashtable;
		if ( data == null) 
		{
			D.error ("The Config({0}) load error ; res is not a hashtable or not exsit", GetType ());
			return;
		}

		parse.Parse<DragonSkillEnhanceInfo, string>(data, "ID", out _dataByKey, out _dataByInternalid);
	}

	public DragonSkillEnhanceInfo GetByStarLevel(int starLevel)
	{
		foreach (var item in _dataByKey)
		{
			if (item.Value.TargetEnhanceLevel == starLevel)
			{
				return item.Value;
			}
		}

		return null;
	}

	public void Clear ()
	{
		// Clear empties the dictionaries but keeps them, so later lookups find nothing instead of
		// failing.
		if (_dataByKey != null)
			_dataByKey.Clear ();
		
		if (_dataByInternalid != null)
			_dataByInternalid.Clear ();
	}
}
