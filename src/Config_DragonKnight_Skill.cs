/*
 * Loads skill rows keyed by "id" into a list sorted by the sort column. Each row gets its stage
 * number from the skill-stage config entry that its stage field points to. Each row's state comes
 * from comparing the level of knight 0 with unlockLevel and that stage's max level. The stage
 * queries filter the list by that stage number, and the locked and mastered checks compare how
 * many skills in a stage have each state. BuildDB appends to the list without clearing it, so each
 * call adds the rows again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;

//龙骑士技能配置
public class DragonKnightSkillInfo
{
    public enum SkillState
    {
        MASTERED,
        UNLOCKED,
        LOCKED,
    }

    public int internalId;

    [Config(Name = "id")]
    public string id;

    [Config(Name = "stage")]
    public int stage;

    [Config(Name = "unlock_level")]
    public int unlockLevel;

    [Config(Name = "sort")]
    public int sort;

    [Config(Name = "name")]
    public string name;

    [Config(Name = "description")]
    public string description;

    [Config(Name = "image")]
    public string image;

    /// <summary>
    /// Parsed with the custom Benefits type instead of a plain column value.
    /// </summary>
    [Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits benefits;

    /// <summary>
    /// Returns null when no Benefits data was parsed for the row.
    /// </summary>
    public List<Benefits.BenefitValuePair> GetSkillBenefits()
    {
        if (benefits != null)
        {
            List<Benefits.BenefitValuePair> list = benefits.GetBenefitsPairs();
            return list;
        }
        return null;
    }

    public string Name
    {
        get
        {
            return Utils.XLAT(name);
        }
    }

    public string Description
    {
        get
        {
            return Utils.XLAT(description);
        }
    }

    public string ImagePath
    {
        get
        {
            return "Texture/DragonKnight/SkillIcons/" + image;
        }
    }

    /// <summary>
    /// stage holds the stage row's internal id, and the number is the suffix of that row's id.
    /// Example: "dragon_knight_skill_stage_2" gives 2. A missing stage row gives -1, and a suffix
    /// that fails to parse gives 0 because TryParse sets its output to 0 on failure.
    /// </summary>
    public int CurrentStage
    {
        get
        {
            int result = -1;

            DragonKnightSkillStageInfo info = ConfigManager.inst.DB_DragonKnightSkillStage.Get(stage);
            if (info != null)
            {
                int.TryParse(info.id.Replace("dragon_knight_skill_stage_", string.Empty), out result);
            }

            return result;
        }
    }

    /// <summary>
    /// Returns 0 when the stage row is missing. With 0, any knight who has reached unlockLevel
    /// counts as MASTERED.
    /// </summary>
    public int CurrentStageMaxLevel
    {
        get
        {
            DragonKnightSkillStageInfo info = ConfigManager.inst.DB_DragonKnightSkillStage.Get(stage);
            if (info != null)
            {
                return info.maxLevel;
            }

            return 0;
        }
    }


    public SkillState CurrentState
    {
        get
        {
            DB.DragonKnightData knight = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
            if (knight != null)
            {
                // MASTERED is tested first. Example: with unlockLevel 5 and max level 10, level 12
                // gives MASTERED, 7 gives UNLOCKED and 3 gives LOCKED. With no knight data the
                // state is LOCKED.
                if (knight.Level >= this.unlockLevel && knight.Level >= this.CurrentStageMaxLevel)
                {
                    return SkillState.MASTERED;
                }
                else if (knight.Level < this.unlockLevel)
                {
                    return SkillState.LOCKED;
                }
                else
                {
                    return SkillState.UNLOCKED;
                }
            }
            else
            {
                return SkillState.LOCKED;
            }
        }
    }

    public string CurrentStateDesc
    {
        get
        {
            DB.DragonKnightData knight = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
            switch (this.CurrentState)
            {
                case SkillState.MASTERED:
                    return "[3FC526]" + Utils.XLAT("id_mastered") + "[-]";
                case SkillState.UNLOCKED:
                    // The level text shows the knight's current level. unlockLevel is used only
                    // when the second knight lookup returns null.
                    Dictionary<string, string> para = new Dictionary<string, string>();
                    para.Add("0", knight != null ? knight.Level.ToString() : unlockLevel.ToString());
                    return ScriptLocalization.GetWithPara("id_lv_num" ,para, true);
                case SkillState.LOCKED:
                    return "[FF0000]" + Utils.XLAT("id_locked") + "[-]";
                default:
                    return string.Empty;
            }
        }
    }
}

public class ConfigDragonKnightSkill
{

    //以skillId为key的技能配置信息
    Dictionary<string, DragonKnightSkillInfo> datas;
    Dictionary<int, DragonKnightSkillInfo> dicByUniqueId;

    /// <summary>
    /// Created once and filled only by BuildDB, which appends to it.
    /// </summary>
    List<DragonKnightSkillInfo> dragonKnightSkillInfoList = new List<DragonKnightSkillInfo>();

    /// <summary>
    /// 创建数据库
    /// </summary>
    /// <param name="res">资源.</param>
    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<DragonKnightSkillInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);

        var it = datas.Values.GetEnumerator();
        while (it.MoveNext())
        {
            // Skips null rows and rows with an empty id, so these never reach the list or the
            // stage queries.
            if (it.Current == null)
                continue;

            if (string.IsNullOrEmpty(it.Current.id))
                continue;

            dragonKnightSkillInfoList.Add(it.Current);
        }

        // Sorted ascending by sort. List.Sort is unstable, so rows with equal sort values may come
        // in any order.
        dragonKnightSkillInfoList.Sort(delegate(DragonKnightSkillInfo a, DragonKnightSkillInfo b) { return a.sort.CompareTo(b.sort); });
    }

    /// <summary>
    /// 返回 技能配置信息列表
    /// </summary>
    /// <returns>The dragon knight skill info list.</returns>
    public List<DragonKnightSkillInfo> GetDragonKnightSkillInfoList()
    {
        return dragonKnightSkillInfoList;
    }
    /// <summary>
	/// 技能Stage
	/// </summary>
	/// <returns>The dragon knight skill info list by stage.</returns>
	/// <param name="skillStage">Skill stage.</param>
     public List<DragonKnightSkillInfo> GetDragonKnightSkillInfoListByStage(int skillStage)
    {
        if (dragonKnightSkillInfoList != null)
        {
            // Each call re-derives every skill's stage through the stage config and returns a new
            // sorted list, which is empty when nothing matches.
            List<DragonKnightSkillInfo> ret = dragonKnightSkillInfoList.FindAll(x => x.CurrentStage == skillStage);
            if (ret != null)
            {
                ret.Sort(delegate(DragonKnightSkillInfo a, DragonKnightSkillInfo b) { return a.sort.CompareTo(b.sort); });
                return ret;
            }
        }
		
        return null;
    }

    //按stage以int从小到大为key分别返回技能列表
    public Dictionary<int, List<DragonKnightSkillInfo>> GetDragonKnightAllStageInfo()
    {
        // Keys are added in the order their first skill appears in the sort-ordered list. Example:
        // skills with stages 2, 1, 2 give keys 2 then 1. Skills whose stage row is missing group
        // under -1.
        Dictionary<int, List<DragonKnightSkillInfo>> dragonKnightAllStageList = new Dictionary<int, List<DragonKnightSkillInfo>>();
        if (dragonKnightSkillInfoList != null)
        {
            for (int i = 0; i < dragonKnightSkillInfoList.Count; i++)
            {
                var currentInfo = dragonKnightSkillInfoList[i];
                if (!dragonKnightAllStageList.ContainsKey(currentInfo.CurrentStage))
                {
                    dragonKnightAllStageList.Add(currentInfo.CurrentStage, GetDragonKnightSkillInfoListByStage(currentInfo.CurrentStage));
                }
            }
        }
        return dragonKnightAllStageList;
    }

    /// <summary>
    /// True only when every skill of the stage is LOCKED. A stage with no skills also gives true,
    /// because 0 equals 0.
    /// </summary>
    public bool IsStageSkillsLocked(int stage)
    {
        List<DragonKnightSkillInfo> list = GetDragonKnightSkillInfoListByStage(stage);
        if (list != null)
        {
            List<DragonKnightSkillInfo> lockList = list.FindAll(x => x.CurrentState == DragonKnightSkillInfo.SkillState.LOCKED);
            if (lockList != null && lockList.Count == list.Count)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when every skill of the stage is MASTERED. As with the locked check, an empty
    /// stage gives true.
    /// </summary>
    public bool IsStageSkillsMastered(int stage)
    {
        List<DragonKnightSkillInfo> list = GetDragonKnightSkillInfoListByStage(stage);
        if (list != null)
        {
            List<DragonKnightSkillInfo> masteredList = list.FindAll(x => x.CurrentState == DragonKnightSkillInfo.SkillState.MASTERED);
            if (masteredList != null && masteredList.Count == list.Count)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 返回 技能信息
    /// </summary>
    /// <returns>The dragon knight skill info.</returns>
    /// <param name="interalId">Interal identifier.</param>
    public DragonKnightSkillInfo Get(int interalId)
    {
        // Needs BuildDB first, because dicByUniqueId is used without a null check.
        if (dicByUniqueId.ContainsKey(interalId))
        {
            return dicByUniqueId[interalId];
        }

        return null;
    }

    public DragonKnightSkillInfo Get(string id)
    {
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }
}
