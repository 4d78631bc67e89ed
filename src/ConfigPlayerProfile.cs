/*
 * Loads the player profile attribute table and groups its rows by category for display. Each row's
 * DisplayContent works out a value on demand, either from one base value run through a benefit
 * formula or from the sum of up to four local benefits. It then adds an optional "+" and formats
 * the result through the matching property definition. ConfigPlayerProfile.BuildDB must run before
 * GetPlayerProfileInfoByCategory, which reads the category map it builds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfigPlayerProfileInfo{
	public int internalId;
	#region ConfigPlayerProfile.cs attributes
	[Config (Name = "id")]
	public string ID;
	/// <summary>
	/// 是否生效
	/// </summary>
	[Config (Name = "is_benefit")]
	public bool isBenefit;
	/// <summary>
	/// 分类
	/// </summary>
	[Config (Name = "category")]
	public string category;
	/// <summary>
	/// 私人属性
	/// </summary>
	[Config (Name = "is_private")]
	public bool isPrivate;
	/// <summary>
	/// 属性排序
	/// </summary>
	[Config (Name = "order")]
	public int oder;
	/// <summary>
	/// 属性名字
	/// </summary>
	[Config (Name = "loc")]
	public string loc;
	/// <summary>
	/// 属性最终计算公式
	/// </summary>
	[Config(Name = "calc_id")]
	public int calcId;
	/// <summary>
	/// 属性组成的增益id1
	/// </summary>
	[Config(Name = "benefit_id_1")]
	public int benefitID1;
	/// <summary>
	/// 属性组成的增益id2
	/// </summary>
	[Config(Name = "benefit_id_2")]
	public int benefitID2;
	/// <summary>
	/// 属性组成的增益id3
	/// </summary>
	[Config(Name = "benefit_id_3")]
	public int benefitID3;
	/// <summary>
	/// 属性组成的增益id4
	/// </summary>
	[Config(Name = "benefit_id_4")]
	public int benefitID4;
	/// <summary>
	/// 加成数值依据id
	/// </summary>
	[Config(Name = "base_id")]
	public string baseID;
	/// <summary>
	/// 加成数值依据id类型，0代表benefit，其他代表游戏配置
	/// </summary>
	[Config(Name = "base_source_type")]
	public int baseSourceType;
	/// <summary>
	/// 显示加号的类型
	/// </summary>
	[Config(Name = "nagative_type")]
	public int preStringNagtive;
	#endregion ConfigPlayerProfile.cs attributes

	/// <summary>
	/// Localized text for the loc key.
	/// </summary>
	public string Name
	{
		get
		{
			return Utils.XLAT(loc);
		}
	}

	public string DisplayContent
	{
		get
		{
			// A positive calcId means the value is a base value passed through DB_BenefitCalc;
			// otherwise it is a sum of benefit totals.
			if(calcId>0){
				float baseData = 0f;
				PropertyDefinition propertydefinition = ConfigManager.inst.DB_Properties[baseID];
				// baseSourceType 0 reads the base from the local benefit with id baseID; any other
				// value reads the numeric value of the game config row baseID, and a missing row
				// leaves the base at 0.
				if(baseSourceType == 0)
				{
					baseData = DB.DBManager.inst.DB_Local_Benefit.Get(baseID).total;
				}else{
					GameConfigInfo gameConfig = ConfigManager.inst.DB_GameConfig.GetData(baseID);
					if(gameConfig!=null){
						baseData = (float)gameConfig.Value;
					}
				}
				float finalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseData,calcId);
				string displayContent = string.Empty;
				// preStringNagtive 0 gives no sign; -1 negates the value first; any nonzero
				// setting adds "+" to a positive result, e.g. -1 turns 0.05 into -0.05 with no
				// "+", while 1 gives "+" before 0.05.
				if(preStringNagtive!=0)
				{
					if(preStringNagtive==-1)
					{
						finalValue = -finalValue;
					}
					if(finalValue>0)
					{
						displayContent = "+";
					}
				}
				// Formats without thousands separators; with no property definition the text is
				// empty.
				if(propertydefinition!=null){
					return displayContent + propertydefinition.ConvertToDisplayStringValue(finalValue,false);
				}
				return string.Empty;
			} else {
				PropertyDefinition propertydefinition = ConfigManager.inst.DB_Properties[benefitID1];
				float finalValue = 0f;
				// Only benefit ids above zero are added, so unused slots hold 0 and contribute
				// nothing.
				if(benefitID1>0)
				{
					finalValue += DB.DBManager.inst.DB_Local_Benefit.Get(benefitID1).total;
				}
				if(benefitID2>0)
				{
					finalValue += DB.DBManager.inst.DB_Local_Benefit.Get(benefitID2).total;
				}
				if(benefitID3>0)
				{
					finalValue += DB.DBManager.inst.DB_Local_Benefit.Get(benefitID3).total;
				}
				if(benefitID4>0)
				{
					finalValue += DB.DBManager.inst.DB_Local_Benefit.Get(benefitID4).total;
				}

				string displayContent = string.Empty;
				if(preStringNagtive!=0)
				{
					if(preStringNagtive==-1)
					{
						finalValue = -finalValue;
					}
					if(finalValue>0)
					{
						displayContent = "+";
					}
				}
				if(propertydefinition!=null){
					return displayContent + propertydefinition.ConvertToDisplayStringValue(finalValue,false);
				}
				return string.Empty;
			}
		}
	}
}

public class ConfigPlayerProfile{
    private Dictionary<string, ConfigPlayerProfileInfo> datas;
    private Dictionary<int, ConfigPlayerProfileInfo> dicByUniqueId;
    private Dictionary<string, List<ConfigPlayerProfileInfo>> categoryMap;
    private ConfigParse parse = new ConfigParse();
    public void BuildDB(object res)
	{
		parse.Parse<ConfigPlayerProfileInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
		// Replaced on every BuildDB, so rows from an earlier load do not carry over into the
		// groups.
		categoryMap = new Dictionary<string, List<ConfigPlayerProfileInfo>>();
		if(dicByUniqueId != null)
		{
			foreach(ConfigPlayerProfileInfo temp in dicByUniqueId.Values)
			{
				// Groups keep the order in which the dictionary enumerates rows, with no sort.
				if(!categoryMap.ContainsKey(temp.category))
				{
					categoryMap.Add(temp.category, new List<ConfigPlayerProfileInfo>());
				}
				categoryMap[temp.category].Add(temp);
			}
		}
	}
	public List<ConfigPlayerProfileInfo> GetPlayerProfileInfoByCategory(string category)
	{
		// A category with no rows throws KeyNotFoundException, because only categories seen in
		// BuildDB are keys.
		return categoryMap[category];
	}

	public void Clear()
	{
		if(datas != null)
		{
			datas.Clear();
		}
		
		if(dicByUniqueId != null)
		{
			dicByUniqueId.Clear();
		}

		if(categoryMap != null)
		{
			categoryMap.Clear();
		}
	}
}
