/*
 * Loads profile rows keyed by their ID column and groups them by category, and each row turns
 * benefit data into a display string for one stat. Rows with a positive calcId read a single base
 * value, from a local benefit or a game config entry, and pass it through DB_BenefitCalc. Other
 * rows add the totals of up to four local benefits. ConfigDragonKnightProfile fills both parse
 * dictionaries and then the category map, and the lookup and Clear use these maps without null
 * checks, so BuildDB has to run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class ConfigDragonKnightProfileInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "is_benefit")]
    public bool isBenefit;
    [Config(Name = "category")]
    public string category;
    [Config(Name = "is_private")]
    public bool isPrivate;
    [Config(Name = "order")]
    public int oder;
    [Config(Name = "loc")]
    public string loc;
    [Config(Name = "calc_id")]
    public int calcId;
    [Config(Name = "benefit_id_1")]
    public int benefitID1;
    [Config(Name = "benefit_id_2")]
    public int benefitID2;
    [Config(Name = "benefit_id_3")]
    public int benefitID3;
    [Config(Name = "benefit_id_4")]
    public int benefitID4;
    [Config(Name = "base_id")]
    public string baseID;
    [Config(Name = "base_source_type")]
    public int baseSourceType;                //0: benefit, 1: game config
    /// <summary>
    /// A value of 0 turns off sign handling. A value of -1 negates the total before display. Any
    /// nonzero value adds a "+" prefix to a positive result.
    /// </summary>
    [Config(Name = "nagative_type")]
    public int preStringNagtive;
    [Config(Name = "attribute")]
    public string attribute;                  //维护用备注列

    /// <summary>
    /// Localized text for the loc key, looked up through Utils.XLAT on every read.
    /// </summary>
    public string Name
    {
        get { return Utils.XLAT(loc); }
    }

    /// <summary>
    /// The mode is chosen by calcId: a positive value formats one calculated base value, and any
    /// other value formats a sum of up to four benefit totals.
    /// </summary>
    public string DisplayContent
    {
        get
        {
            if (calcId > 0)
            {
                float baseValue = 0;
                // The property definition that formats the result is looked up by the same string
                // baseID that names the base value.
                PropertyDefinition pdef = ConfigManager.inst.DB_Properties[baseID];
                // A baseSourceType of 0 reads the local benefit total. Any other value reads the
                // game config entry, and baseValue stays 0 when that entry is missing.
                if (baseSourceType == 0)
                {
                    baseValue = DBManager.inst.DB_Local_Benefit.Get(baseID).total;
                }
                else
                {
                    GameConfigInfo data = ConfigManager.inst.DB_GameConfig.GetData(baseID);
                    if (data != null)
                    {
                        baseValue = (float)data.Value;
                    }
                }
                float totalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, calcId);
                string colorTips = string.Empty;
                // Example: with preStringNagtive -1, a total of -0.2 becomes 0.2 and gets "+",
                // while 0.2 becomes -0.2 and gets no prefix. A total of exactly 0 never gets "+".
                if (preStringNagtive != 0)
                {
                    if (preStringNagtive == -1) totalValue = -totalValue;
                    if (totalValue > 0)
                    {
                        colorTips = "+";
                    }
                }
                return colorTips + pdef.ConvertToDisplayStringValue(totalValue, false);
            }
            else
            {
                // The formatter comes from benefitID1 even though all four ids add into the total.
                // A missing definition falls through to the empty string at the end.
                PropertyDefinition pdef = ConfigManager.inst.DB_Properties[benefitID1];
                float totalValue = 0;
                // Only positive ids contribute. Example: ids 10, 0, 12, 0 add the totals of
                // benefits 10 and 12.
                if (benefitID1 > 0)
                {
                    totalValue += DBManager.inst.DB_Local_Benefit.Get(benefitID1).total;
                }
                if (benefitID2 > 0)
                {
                    totalValue += DBManager.inst.DB_Local_Benefit.Get(benefitID2).total;
                }
                if (benefitID3 > 0)
                {
                    totalValue += DBManager.inst.DB_Local_Benefit.Get(benefitID3).total;
                }
                if (benefitID4 > 0)
                {
                    totalValue += DBManager.inst.DB_Local_Benefit.Get(benefitID4).total;
                }

                string colorTips = string.Empty;
                if (preStringNagtive != 0)
                {
                    if (preStringNagtive == -1) totalValue = -totalValue;
                    if (totalValue > 0)
                    {
                        colorTips = "+";
                    }
                }

                if (pdef != null)
                {
                    return colorTips + pdef.ConvertToDisplayStringValue(totalValue, false);
                }
            }

            // Reached only on the summing path when benefitID1 has no property definition.
            return string.Empty;
        }
    }
}

public class ConfigDragonKnightProfile
{
    Dictionary<string, ConfigDragonKnightProfileInfo> datas;
    Dictionary<int, ConfigDragonKnightProfileInfo> dicByUniqueId;
    ConfigParse parse = new ConfigParse();

    /// <summary>
    /// Maps each category string to its rows. It is rebuilt in BuildDB from the internal-id
    /// dictionary.
    /// </summary>
    Dictionary<string, List<ConfigDragonKnightProfileInfo>> categoryMap;

    /// <summary>
	/// 创建数据库
	/// </summary>
	/// <param name="res">资源.</param>
    public void BuildDB(object res)
    {
        parse.Parse<ConfigDragonKnightProfileInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);

        // Created fresh on each build, so a rebuild replaces the old grouping instead of adding to
        // it.
        categoryMap = new Dictionary<string, List<ConfigDragonKnightProfileInfo>>();
        if (dicByUniqueId != null)
        {
            // Row order inside each category follows the dictionary's enumeration and is not
            // sorted by the order column.
            Dictionary<int, ConfigDragonKnightProfileInfo>.ValueCollection.Enumerator it = dicByUniqueId.Values.GetEnumerator();
            while (it.MoveNext())
            {
                if (!categoryMap.ContainsKey(it.Current.category))
                {
                    categoryMap.Add(it.Current.category, new List<ConfigDragonKnightProfileInfo>());
                }
                categoryMap[it.Current.category].Add(it.Current);
            }
        }
    }

    /// <summary>
    /// 返回 指定category 下的所有的Profile信息
    /// </summary>
    /// <returns>The dragon knight profile info by category.</returns>
    /// <param name="category">Category.</param>
    public List<ConfigDragonKnightProfileInfo> GetDragonKnightProfileInfoByCategory(string category)
    {
        // A known category returns the shared stored list, so changes made by a caller alter the
        // map. An unknown category gets a new empty list.
        if (categoryMap.ContainsKey(category))
        {
            return categoryMap[category];
        }
        return new List<ConfigDragonKnightProfileInfo>();
    }

    /// <summary>
	/// 清空数据
	/// </summary>
	public void Clear()
    {
        // Clear empties the maps but keeps them, so a later BuildDB still works on the category
        // map.
        datas.Clear();
        dicByUniqueId.Clear();
        categoryMap.Clear();
    }
}
