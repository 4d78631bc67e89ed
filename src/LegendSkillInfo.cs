/*
 * Row type for legend skills, filled by ConfigParse through Config attributes. Costs and
 * Requirements are read into their own custom types. Benefits and OppBenefits go through the
 * "ParseBenfits" parser that ConfigLegendSkill.BuildDB registers. The display properties build the
 * icon path and the localized texts each time they are read rather than storing them.
 */
using UnityEngine;
using System.Collections.Generic;


public class LegendSkillInfo
{
	/// <summary>
	/// Prefixed to the raw image name to form a resource path.
	/// </summary>
	private const string IMAGE_FOLDER = "Texture/LegendSkill/Icon/";
	public int internalId;	
	[Config(Name = "id")]
    public string ID;
    [Config(Name = "type")]
    public string type;
	[Config(Name = "trigger")]                //0：主动技能（被点击释放)
	public int trigger;
	[Config(Name = "general_level")]          //总等级
    public int generalLevel;
	[Config(Name = "power")]                 //占用炼金术能量
	public int power;
	[Config(Name = "value")]                 //技能效率（时间）
	public float value;
	[Config(Name = "Costs",CustomParse = true,CustomType = typeof(Costs))]               
	public Costs cost;							  
	[Config(Name = "skill_points")]                      //技能升级所需点数
	public int skillPoints;
	[Config(Name = "image")]                 //图片
	public string image ;                         
	[Config(Name = "Requirements",CustomParse = true,CustomType = typeof(Requirements))]           //开启所需条件
    public Requirements require;
	[Config(Name = "loc_id")]																		 //本地化id
	public string Loc_ID_Key;
	[Config(Name = "loc_description")]                                                                 //主动技能： 技能简述  被动技能：技能被开启所满足条件
	public string Loc_DESC_Key;
	[Config(Name = "loc_ effect")]                                                                      //技能效果
	public string Loc_EFFECT_Key;
	[Config(Name = "display_id")]                      
	public int Display_Effect_InternalID;                                                              //技能特效Prefba
	/// <summary>
	/// ConfigLegendSkill.GetNextLevel adds one to this value to build the next level's ID.
	/// </summary>
	[Config(Name = "level")]                                                                          //技能会在这一等级生效
	public int Level;                                                                       
	[Config(Name = "performance")]																	  //技能攻略性能                                              
	public int Performance;
	/// <summary>
	/// Each entry becomes an int key and a float value through ConfigLegendSkill.ParseDict, and
	/// entries that fail to parse are dropped.
	/// </summary>
	[Config(Name = "Benefits",CustomParse = true,ParseFuncKey = "ParseBenfits")]                       //技能对本国影响
	public Dictionary<int,float> Benefits;																					
    [Config(Name = "OppBenefits",CustomParse=true,ParseFuncKey="ParseBenfits")]						//技能对友国影响
	public Dictionary<int,float> OppBenefits;
	
	public string Skill_Desc = null;

	
	
    /// <summary>
    /// For example, image "fire" gives "Texture/LegendSkill/Icon/fire".
    /// </summary>
    public string Image 
	{
		get
		{
			return string.Format("{0}{1}",IMAGE_FOLDER,image);
		}
	}
	
	/// <summary>
	/// The localization lookup runs on every read, so the text follows the language active at that
	/// moment.
	/// </summary>
	public string Loc_Desc 
	{
		get 
		{
			return I2.Loc.ScriptLocalization.Get(Loc_DESC_Key);
		}
	}
	public string Loc_Effect 
	{
		get 
		{
			return I2.Loc.ScriptLocalization.Get(Loc_EFFECT_Key);
		}
	}     
    public string Loc_Name
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get(Loc_ID_Key);
        }
    }
}
