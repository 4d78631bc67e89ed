/*
 * A seven-day quest row (day, order, type, two parameters, description key, reward), filled by
 * ConfigParse through the Config attributes. LocalDesc turns the description key into localized
 * text, filling numbered placeholders from the parameters.
 */
using System;
using System.Collections.Generic;
using I2.Loc;

public class SevenDayQuestInfo
{
	public int internalId;	//内部固定ID
	[Config(Name="id")]
	public string ID;
	[Config(Name="day")]
	public int Day;	//第几天
	[Config(Name="sort")]
	public int Sort;	//当天的排序
	[Config(Name="type")]
	public string Type;	//Quest类型
	[Config(Name="param_1")]
	public string Param1;
	[Config(Name="param_2")]
	public string Param2;
	[Config(Name="description")]
	public string Desc;
	[Config(Name="reward_id_1")]
	public int ItemId;
	[Config(Name="reward_value_1")]
	public int ItemCount;

	public string LocalDesc
	{
		get
		{
			if (string.IsNullOrEmpty(this.Desc))
			{
				return string.Empty;
			}
			Dictionary<string, string> paras = new Dictionary<string, string>();
			if (!string.IsNullOrEmpty(this.Param1))
			{
				paras.Add("0", this.Param1);
			}
            // For epic quests, placeholder "0" becomes the translated name of the quest group that
            // Param1 names, replacing the raw Param1.
            if (this.Type == "epic_quest")
            {
                QuestGroupInfo questGroupInfo = ConfigManager.inst.DB_QuestGroup.GetData(Param1);
                if (questGroupInfo != null)
                {
                    paras["0"] = Utils.XLAT(questGroupInfo.loc_name_id);
                }
            }
			// Param2 takes placeholder "0" when no earlier parameter was added, otherwise "1"; for
			// an equipment quest with Param2 "3", the key "equip_color_3" is translated first.
			if (!string.IsNullOrEmpty(this.Param2))
			{
				string colorParam = "equip_color_" + this.Param2;
				string colorString = this.Param2;
				if (this.Type == "equipment")
				{
					colorString = ScriptLocalization.Get(colorParam, true);
				}
				if (paras.Count == 0)
				{
					paras.Add("0", colorString);
				}
				else
				{
					paras.Add("1", colorString);
				}
			}
			// With no parameters, the description key is localized plainly instead of through the
			// placeholder path.
			if (paras.Count > 0)
			{
				return ScriptLocalization.GetWithPara(this.Desc, paras, true);
			}
			else
			{
				return ScriptLocalization.Get(this.Desc, true);
			}
		}
	}
}
