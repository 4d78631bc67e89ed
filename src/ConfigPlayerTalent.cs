/*
 * Loads the talent table and organizes talents into trees, where each tree holds one row per
 * level. GetTalentListByTreeId builds each tree's list on first use, sorts it from highest level
 * to lowest, caches it and stamps maxLevel on every row. The max-level, current-level and
 * requirement lookups read index 0, the first owned row or the last row of that list. The benefit
 * methods read the first benefit pair of a talent and either give that single level's amount or
 * add the amounts of levels 1 to the talent's level. BuildDB must run first; it also empties the
 * tree cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PlayerTalentInfo{
	public int internalId;
	/// <summary>
	/// 天赋系统生成的编号
	/// </summary>
	[Config (Name = "id")]
	public string ID;
	/// <summary>
	/// 所属的天赋树ID
	/// </summary>
	[Config (Name = "tree_id")]
	public int talentTreeInternalId;
	/// <summary>
	/// 天赋阶级
	/// </summary>
	[Config (Name = "level")]
	public int level;
	/// <summary>
	/// Not read from the table; set to the number of rows in the tree when the tree list is first
	/// built.
	/// </summary>
	public int maxLevel;

	/// <summary>
	/// 升级所需的军力消耗
	/// </summary>
	[Config(Name = "power")]
	public int power;

	/// <summary>
	/// 天赋图标名称
	/// </summary>
	[Config(Name = "image")]
	public string image;

	/// <summary>
	/// 天赋所在层次 从1开始
	/// </summary>
	[Config(Name = "tier")]
	public int tier;
	/// <summary>
	/// 天赋前置条件
	/// </summary>
	[Config(Name = "Requirements", CustomParse = true, CustomType = typeof(Requirements))]
	public Requirements require;
	/// <summary>
	/// 天赋所带来的增益
	/// </summary>
	[Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
	public Benefits benefit;
	/// <summary>
	/// 主动立即持续的时间
	/// </summary>
	[Config(Name = "active_time")]
	public int activeTime;
	/// <summary>
	/// 主动天赋释放的效果
	/// </summary>
	[Config(Name = "active_value")]
	public string activeValue;

	/// <summary>
	/// 主动天赋冷却时间
	/// </summary>
	[Config(Name = "cd_time")]
	public int cdTime;
	/// <summary>
	/// 主动天赋类型
	/// </summary>
	[Config(Name = "type")]
	public int type;


	public string imagePath
	{
		get{
			return string.Format("Texture/Talent/Icon/{0}", image);
		}
	}
	public int ActiveTimeInMinutes
	{
		get
		{
			// Seconds truncated to whole minutes, e.g. 150 gives 2.
			return (int)((float)activeTime/60f);
		}
	}
	public int CdTimeInHour
	{
		get
		{
			// Seconds truncated to whole hours, e.g. 5400 gives 1.
			return (int)((float)cdTime/3600f);
		}
	}

	public string Loc_name
	{
		get
		{
			TalentTreeInfo treeInfo = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(talentTreeInternalId);
			return I2.Loc.ScriptLocalization.Get(string.Format("{0}_name", treeInfo.ID), true);
		}
	}
	public string description
	{
		get
		{
			TalentTreeInfo treeInfo = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(talentTreeInternalId);
			// Returns the localization key itself, not the translated text that Loc_description
			// returns.
			return string.Format("{0}_description", treeInfo.ID);
		}
	}
	public string Loc_description
	{
		get
		{
			TalentTreeInfo treeInfo = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo(talentTreeInternalId);
			return I2.Loc.ScriptLocalization.Get(string.Format("{0}_description", treeInfo.ID), true);
		}
	}
	public string Title_name
	{
		get
		{
			return I2.Loc.ScriptLocalization.Get(string.Format("{0}_title", ID), true);
		}
	}
}
public class ConfigPlayerTalent
{
	private ConfigParseEx<PlayerTalentInfo> _parse = new ConfigParseEx<PlayerTalentInfo>();
    /// <summary>
    /// Caches the tree_id column so trees can be grouped by reading one field per row.
    /// </summary>
    private ConfigFieldCache<int> _treeIdCache = new ConfigFieldCache<int>();

	/// <summary>
	/// Per tree id, the level-sorted talent list; an unknown tree id caches an empty list.
	/// </summary>
	Dictionary<int,List<PlayerTalentInfo>> _treeCache;

	public void BuildDB (object res)
	{
		_parse.Initialize (res as Hashtable);
        _treeIdCache.Initialize(_parse, "tree_id");

		_treeCache = new Dictionary<int, List<PlayerTalentInfo>> ();
	}

	private List<PlayerTalentInfo> GetTalentListByTreeId(int talentTreeId)
	{
		List<PlayerTalentInfo> list;
		if (!_treeCache.TryGetValue (talentTreeId, out list)) {
			list = new List<PlayerTalentInfo>();
			
            var ids = _parse.InternalIds;
            for (int i = 0; i < ids.Count; ++i)
            {
                int id = ids[i];
                int tid = _treeIdCache.Get(id, 0);
                if (tid == talentTreeId)
                {
                    // Going through GetPlayerTalentInfo sets internalId on each row, which
                    // GetCurrentLevelTalentByTalentTreeId later passes to IsTalentOwned.
                    PlayerTalentInfo info = GetPlayerTalentInfo(id);
                    list.Add(info);
                }
            }

			///level对应的值越大，排的位置越靠前
			list.Sort((x, y) => { return y.level.CompareTo (x.level); } );

			for (int i = 0; i < list.Count; i++) {
				list [i].maxLevel = list.Count;
			}

			_treeCache.Add (talentTreeId, list);
		}
		
		return list;
	}

	/// <summary>
	/// Gets the level talent by tree id.
	/// </summary>
	/// <returns>The level talent by tree id.</returns>
	/// <param name="talentTreeId">Talent tree identifier.</param>
	public PlayerTalentInfo GetMaxLevelTalentByTalentTreeId(int talentTreeId)
	{
		// Index 0 is the highest level, because the list is sorted by level descending.
		List<PlayerTalentInfo> list = GetTalentListByTreeId(talentTreeId);
		
		if (list.Count > 0) {
			return list [0];
		}

		return null;
	}

	/// <summary>
	/// 根据天赋树获取当前已学习的天赋的状态
	/// </summary>
	/// <returns>The current level talent by talent tree identifier.</returns>
	/// <param name="talentTreeId">Talent tree identifier.</param>
	public PlayerTalentInfo GetCurrentLevelTalentByTalentTreeId(int talentTreeId)
	{
		List<PlayerTalentInfo> list = GetTalentListByTreeId(talentTreeId);

		// Scans from the highest level down, so the result is the highest owned level; null when
		// none is owned.
		for (int i = 0; i < list.Count; i++) {
			//已经学习
			if(DB.DBManager.inst.DB_Talent.IsTalentOwned(list[i].internalId))
			{
				return list[i];
			}
		}

		return null;
	}

	public Requirements GetRequirementsByTalentTreeId(int talentTreeId)
	{
		List<PlayerTalentInfo> list = GetTalentListByTreeId(talentTreeId);
		
		// Reads the last row, which is the lowest level; a tree with no rows throws here.
		return list [list.Count - 1].require;
	}

	public string GetBenefitByInternalId(int internalid)
	{
		PlayerTalentInfo data = GetPlayerTalentInfo (internalid);
		return GetBenefitByStringId(data.ID);

	}  
	 public string GetBenefitByStringId(string id)
	{
		string ret = null;
		PlayerTalentInfo data = GetPlayerTalentInfo (id);
		// Rows of a tree are looked up by the tree's string id plus "_" and the level number, e.g.
		// the tree id followed by "_3" for level 3.
		string pre_id = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo (data.talentTreeInternalId).ID;

		// A talent with no benefit pairs shows "0"; a first pair that is neither Percent nor
		// Integer gives null.
		if (data.benefit.GetBenefitsPairs ().Count < 1) {
		
			return "0";
		
		}
		Benefits.BenefitValuePair pair = data.benefit.GetBenefitsPairs () [0];
		PropertyDefinition.FormatType type = pair.type;
		if (type == PropertyDefinition.FormatType.Percent) {

			float tmp = 0;
			// Adds the first benefit value of levels 1 to data.level, giving the total the talent
			// has built up so far.
			for(int i = 1; i <= data.level; ++i)
			{

				PlayerTalentInfo info = GetPlayerTalentInfo(pre_id + "_" + i);
				tmp += info.benefit.GetBenefitsPairs () [0].value;
			}

			// Rounds to three decimals: 0.0256 gives 25.6 + 0.5 = 26.1, truncated to 26, so 0.026.
			tmp = (int)(tmp * 1000 + 0.5f) / 1000.0f;
			
			ret = tmp.ToString();
		} else if (type == PropertyDefinition.FormatType.Integer) {
			int tmp = 0;
			for(int i = 1; i <= data.level; ++i)
			{
				
				PlayerTalentInfo info = GetPlayerTalentInfo(pre_id + "_" + i);
				// Each level's value is truncated to an int before it is added.
				tmp += (int)info.benefit.GetBenefitsPairs () [0].value;
			}
			ret =  tmp.ToString();
		}
		
		return ret;
	}

	public PropertyDefinition.FormatType GetBenefitTypeByStringId(string id)
	{
		PlayerTalentInfo data = GetPlayerTalentInfo (id);
		string pre_id = ConfigManager.inst.DB_TalentTree.GetTalentTreeInfo (data.talentTreeInternalId).ID;
		
		if (data.benefit.GetBenefitsPairs ().Count < 1) {
			
			return PropertyDefinition.FormatType.Invalid;
			
		}
		Benefits.BenefitValuePair pair = data.benefit.GetBenefitsPairs () [0];
		return pair.type;
		
	}
	public string GetIncreaseBenefitByInternalId(int internalid)
	{
		PlayerTalentInfo data = GetPlayerTalentInfo (internalid);
		return GetIncreaseBenefitByStringId (data.ID );
	}

	public string GetIncreaseBenefitByStringId(string id)
	{
		string ret = null;
		PlayerTalentInfo data = GetPlayerTalentInfo (id);
		if (data.benefit.GetBenefitsPairs ().Count < 1) {
			
			return "0";
			
		}
		Benefits.BenefitValuePair pair = data.benefit.GetBenefitsPairs () [0];
		PropertyDefinition.FormatType type =  pair.type;
		if (type == PropertyDefinition.FormatType.Percent) {
			
			// Gives only this level's own amount, not the running total of the levels before it.
			float tmp = pair.value;
			ret = tmp.ToString();
		} else if (type == PropertyDefinition.FormatType.Integer) {
			ret = ((int)pair.value).ToString();
		}
		
		return ret;
	}

	public void Clear()
	{
	
	}

	public PlayerTalentInfo GetPlayerTalentInfo (int internalId)
	{
		// The parsed row is returned with internalId set from the key used to fetch it, on every
		// call.
		var i = _parse.Get (internalId);
		if (i != null)
			i.internalId = internalId;
		return i;
	}

	public PlayerTalentInfo GetPlayerTalentInfo (string id)
	{
		// Converts the string id to its internal id and looks the row up through the int overload.
		int iid = _parse.s2i(id);
		
		return GetPlayerTalentInfo(iid);
	}

	/// <summary>
	/// 天赋树前置条件
	/// </summary>
	/// <returns><c>true</c> if this instance is talent tree requirements complete the specified talentTreeId; otherwise, <c>false</c>.</returns>
	/// <param name="talentTreeId">Talent tree identifier.</param>
	public bool IsTalentTreeRequirementsComplete(int talentTreeId)
	{
		Requirements requirement = GetRequirementsByTalentTreeId (talentTreeId);
		// A tree with no requirements counts as complete.
		if (requirement == null || requirement.requires == null || requirement.requires.Count == 0) {
			return true;
		}
		
		// Owning any one of the listed talents is enough; each key must parse as an int internal
		// id or int.Parse throws.
		foreach (string require in requirement.requires.Keys) {
			
			if (DB.DBManager.inst.DB_Talent.IsTalentOwned (int.Parse (require))) {
				return true;
			}
		}
		
		return false;
	}
}
