/*
 * One hero level row filled by ConfigParse from the named columns. ConfigHeroPoint keys rows by
 * _level and looks them up with level.ToString(). LevelForXP compares xp with total_experience,
 * treating it as a cumulative threshold.
 */
using UnityEngine;

public class HeroPointData
{
	public int _internalID;
	
	[Config(Name = "hero_level")]
	public string _level;

    public string Level { get { return _level; } }
	
	[Config(Name = "skill_points")]
	public int _skillPoints;

    public int SkillPoints { get { return _skillPoints; } }
	
	[Config(Name = "total_experience")]
	public int _experienceRequired;

    public int ExperienceRequired { get { return _experienceRequired; } }

    [Config(Name = "power")]
    public int _power;

    public int Power { get {return _power; } }

    [Config(Name = "Rewards", CustomParse = true, CustomType = typeof(Reward))]
    public Reward Rewards;
}
