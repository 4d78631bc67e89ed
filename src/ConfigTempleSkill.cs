/*
 * Defines string constants for temple skill groups, skill types and target types. TempleSkillInfo
 * holds one skill row, with fields named by Config attributes. ConfigTempleSkill parses rows keyed
 * by internalId, then converts the minute-based fields into whole-second ints. Queries either
 * index the dictionary by id or scan all of it. GetSkillDescription chooses its localization
 * parameters by the skill's Type.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class TempleSkillGroup
{
	public const string DEVELOPMENT = "development";
	public const string DEFENSE = "defense";
	public const string ATTACK = "attack";
}
/// <summary>
/// Skill type
/// </summary>
public class TempleSkillType
{
    public const string HEAL_SPEED = "heal_speed";
    public const string INTERRUPT = "interrupt";
    public const string CHAINS = "chains";
    public const string RESEARCH_SPEED = "research_speed";
    public const string SHIELD = "shield";
    public const string FLAME = "flame";
    public const string BUILDING_SPEED = "building_speed";
    public const string FORCE_TELEPORT = "force_teleport";
    public const string WOUNDED_KILLER = "wounded_killer";
    public const string GATHER_SPEED = "gather_speed";
    public const string TENACIOUS = "tenacious";
    public const string MARCH_SPEED = "march_speed";
}

/// <summary>
/// Target type
/// </summary>
public class TempleSkillTargetType
{
	public const string SELF_ALLIANCE = "self_alliance";             // Effect self alliance
	public const string TARGET_ALLIANCE = "target_alliance";         // Need select alliance target , effect that alliance
	public const string OPS_ALLIANCE_TEMPLE = "ops_alliance_temple"; // Need select operations alliance temple , effect all alliance mermbers
	public const string OPS_CITY = "ops_city";                       // Need select operations city , effect all alliance mermbers
	public const string AREA = "area"; 								 // Need select area , effect all tile by map in this path
	public const string SELF_HIVE_OPS_CITY = "self_hive_ops_city";                       // Need select operations city , effect only self hive
}

public class TempleSkillInfo
{
	public int internalId;
	/// <summary>
	/// The Config attributes name the source columns. The fields without one (CdTime, DonationTime,
	/// EffectTimeMin, EffectTimeMax) are set by BuildDB from the underscore-prefixed minute values.
	/// </summary>
	[Config(Name = "group")]
	public string Group;
	[Config(Name = "type")]
	public string Type;
	[Config(Name = "tier")]
	public int Tier;
	[Config(Name = "unlock_level")]
	public int UnlockLevel;
	[Config(Name = "spend")]
	public int spend;
	[Config(Name = "cd_time")]
	public float _CdTimeInMinute;
	public int CdTime;
	[Config(Name = "need_donation")]
	public int NeedDonation;
	[Config(Name = "donation_time")]
	public float _DonationTimeInMinute;
	public int DonationTime;
	[Config(Name = "max_donation")]
	public int MaxDonation;
	[Config(Name = "target_type")]
	public string TargetType;
	[Config(Name = "target_area")]
	public int TargetArea;
	[Config(Name = "effect_time_min")]
	public float _EffectTimeMinInMinute;
	public int EffectTimeMin;
	[Config(Name = "effect_time_max")]
	public float _EffectTimeMaxInMinute;
	public int EffectTimeMax;
	[Config(Name = "param_1_min")]
	public float Param1Min;
	[Config(Name = "param_1_max")]
	public float Param1Max;
	[Config(Name = "param_2_min")]
	public float Param2Min;
	[Config(Name = "param_2_max")]
	public float Param2Max;
	[Config(Name = "name")]
	public string NameKey;
	[Config(Name = "description")]
	public string DescriptionKey;
	[Config(Name = "icon")]
	public string Icon;

	[Config(Name = "is_harmful")]
	public int IsHarmfull;

	[Config(Name = "display_effect")]
	public string DisplayEffect;

	[Config(Name = "display_effect_buff")]
	public string DisplayBuff;

	public string Name
	{
		// A null key yields the literal "NULL" without a localization lookup.
		get { return NameKey == null ? "NULL" : I2.Loc.ScriptLocalization.Get (NameKey); }
	}
	
	public string Desc
	{
		get { return DescriptionKey == null ? "NULL" : I2.Loc.ScriptLocalization.Get (DescriptionKey); }
	}
	
	public string IconPath
	{
		get { return string.Format ("Texture/DragonAltarSkills/{0}", this.Icon); }
	}

	public bool NeedSelection {
		get {
			// The raw "target" string counts alongside the constants. SELF_ALLIANCE, and any other
			// value, needs no selection.
			return ( TargetType == TempleSkillTargetType.OPS_ALLIANCE_TEMPLE    ||
			         TargetType == TempleSkillTargetType.OPS_CITY               ||
			         TargetType == TempleSkillTargetType.AREA                   ||
			         TargetType == TempleSkillTargetType.TARGET_ALLIANCE        ||
			         TargetType == "target"                                     ||
			         TargetType == TempleSkillTargetType.SELF_HIVE_OPS_CITY                 );
		}
	}

	/// <summary>
	/// Return true when meet the skill condition
	/// </summary>
	/// <param name="tile">Selected target tile</param>
	public bool MeetCondition(TileData tile) {

		// AREA accepts any tile. TARGET_ALLIANCE and "target" accept only cities. Every other
		// value, including SELF_ALLIANCE, returns false. The tile is dereferenced without a null
		// check.
		switch(TargetType) {
		case TempleSkillTargetType.OPS_CITY:
			return tile.TileType == TileType.City;
		case TempleSkillTargetType.SELF_HIVE_OPS_CITY:
			return tile.TileType == TileType.City;
		case TempleSkillTargetType.OPS_ALLIANCE_TEMPLE:
			return tile.TileType == TileType.AllianceTemple;
		case TempleSkillTargetType.AREA:
			return true;
		case TempleSkillTargetType.TARGET_ALLIANCE:
			if(tile.TileType == TileType.City)
				return true;
			break;
		case "target":
			if(tile.TileType == TileType.City)
				return true;

			break;
		}
		return false;
	}
	
}

public class ConfigTempleSkill
{
	private Dictionary<int, TempleSkillInfo> m_allTemleSkillInfo;
	
	private ConfigParse parse = new ConfigParse();
	public ConfigTempleSkill()
	{
	}
	public void BuildDB(object res)
	{
		parse.Parse<TempleSkillInfo, int>(res as Hashtable, "internalId", out m_allTemleSkillInfo);

		foreach (var templeSkillInfo in m_allTemleSkillInfo.Values)
		{
			// The int casts truncate toward zero. CdTime multiplies by 3600 while the other three
			// multiply by 60, so a value of 2 gives CdTime 7200 but DonationTime 120.
			templeSkillInfo.CdTime = (int)(templeSkillInfo._CdTimeInMinute * 3600);
			templeSkillInfo.DonationTime = (int)(templeSkillInfo._DonationTimeInMinute * 60);
			templeSkillInfo.EffectTimeMin = (int)(templeSkillInfo._EffectTimeMinInMinute * 60);
			templeSkillInfo.EffectTimeMax = (int)(templeSkillInfo._EffectTimeMaxInMinute * 60);
		}
	}

	public void Clear()
	{
		if (m_allTemleSkillInfo != null)
		{
			m_allTemleSkillInfo.Clear();
		}
	}

	public TempleSkillInfo GetBySkillType(string type) {
		// Returns the first match in dictionary enumeration order, or null. The map must already
		// be built.
		foreach (var skill in m_allTemleSkillInfo) {
			if(skill.Value.Type == type) {
				return skill.Value;
			}
		}
		return null;
	}

	public TempleSkillInfo GetById(int internalId) {
		if(m_allTemleSkillInfo.ContainsKey(internalId)) {
			return m_allTemleSkillInfo[internalId];
		}
        return null;
	}

	/// <summary>
	/// Checks every group. It is true if any skill unlocks at exactly this level.
	/// </summary>
	public bool IsHaveSkillUnlockAtLevel(int level) {
		foreach (var kvp in m_allTemleSkillInfo)
		{
			if(kvp.Value.UnlockLevel == level) {
				return true;
			}
		}
		return false;
	}

	public List<TempleSkillInfo> GetByLevelAndGroup(int unlockLevel, string group) {
		// Returns an empty list rather than null when nothing matches.
		List<TempleSkillInfo> skills = new List<TempleSkillInfo>();
		foreach (var kvp in m_allTemleSkillInfo)
		{
			if(kvp.Value.Group == group && kvp.Value.UnlockLevel == unlockLevel) {
				skills.Add(kvp.Value);
			}
		}

		return skills;
	}

	public string GetSkillDescription(int internalId) {
		TempleSkillInfo skillInfo = GetById(internalId);
		if(skillInfo == null) {
			return string.Empty;
		}
		// The keys "0", "1" and so on fill the numbered placeholders in the localized text.
		var paramDict = new Dictionary<string, string>();
		// Converts seconds back to minutes, so an EffectTimeMin of 1800 gives 30.
		var timeMin = skillInfo.EffectTimeMin / 60f;
		var timeMax = skillInfo.EffectTimeMax / 60f;
		switch( skillInfo.Type ) {
		case TempleSkillType.HEAL_SPEED:
			// Fractions are shown as percentages, so a Param1Min of 0.25 gives "25%".
			paramDict.Add("0", skillInfo.Param1Min*100 + "%");
			paramDict.Add("1", timeMin.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.INTERRUPT:
			// INTERRUPT and FORCE_TELEPORT translate the key with no parameters.
			return Utils.XLAT(skillInfo.DescriptionKey);
		case TempleSkillType.CHAINS:
			paramDict.Add("0", timeMin.ToString());
			paramDict.Add("1", timeMax.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.RESEARCH_SPEED:
			paramDict.Add("0", skillInfo.Param1Min*100 + "%");
			paramDict.Add("1", timeMin.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.SHIELD:
			// Divides the minutes by 60 again, so 7200 seconds shows as "2".
			paramDict.Add("0", (timeMin/60f).ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.FLAME:
			// FLAME passes the area and both ranges. Param2 values are shown unscaled, with no
			// percent sign.
			paramDict.Add("0", skillInfo.TargetArea.ToString());
			paramDict.Add("1", skillInfo.Param1Min*100 + "%");
			paramDict.Add("2", skillInfo.Param1Max*100 + "%");
			paramDict.Add("3", skillInfo.Param2Min.ToString());
			paramDict.Add("4", skillInfo.Param2Max.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.BUILDING_SPEED:
			paramDict.Add("0", skillInfo.Param1Min*100 + "%");
			paramDict.Add("1", timeMin.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.FORCE_TELEPORT:
			return Utils.XLAT(skillInfo.DescriptionKey);
		case TempleSkillType.WOUNDED_KILLER:
			paramDict.Add("0", skillInfo.Param1Min*100 + "%");
			paramDict.Add("1", skillInfo.Param1Max*100 + "%");
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.GATHER_SPEED:
			paramDict.Add("0", skillInfo.Param1Min*100 + "%");
			paramDict.Add("1", timeMin.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.TENACIOUS:
			paramDict.Add("0", skillInfo.Param1Min*100 + "%");
			paramDict.Add("1", timeMin.ToString());
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		case TempleSkillType.MARCH_SPEED:
			paramDict.Add("0", timeMin.ToString());
			paramDict.Add("1", timeMax.ToString());
			paramDict.Add("2", skillInfo.Param1Min*100 + "%");
			paramDict.Add("3", skillInfo.Param1Max*100 + "%");
			return I2.Loc.ScriptLocalization.GetWithPara(skillInfo.DescriptionKey, paramDict);
		}

		// An unknown type returns the same empty string as an unknown id.
		return string.Empty;
	}
}
