/*
 * Loads talent rows keyed by "ID" and groups them by talent tree id. Each tree's list is sorted
 * highest level first, and every row's maxLevel is set to its tree's row count. Tree queries
 * depend on that order: index 0 is the highest level, the last index is the lowest, and the
 * current level is the first row found owned in DB_DragonKnightTalent. Benefit text for a level
 * adds the first benefit value of levels 1 through that level, finding each row by joining the
 * tree's ID, "_" and the level number. The row helpers classify active skills by activeType for
 * targeting and damage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;

public class DragonKnightTalentInfo
{
    /// <summary>
    /// String values that activeType is compared with in IsHeal, IsMyself, IsSplash and
    /// IsSingleAttack.
    /// </summary>
    public struct ActiveType
    {
        public const string DRAGON_KNIGHT_TALENT_WARRIOR_1 = "dragon_knight_talent_warrior_1";
        public const string DRAGON_KNIGHT_TALENT_WARRIOR_2 = "dragon_knight_talent_warrior_2";
        public const string DRAGON_KNIGHT_TALENT_WARRIOR_3 = "dragon_knight_talent_warrior_3";
        public const string DRAGON_KNIGHT_TALENT_KNIGHT_1 = "dragon_knight_talent_knight_1";
        public const string DRAGON_KNIGHT_TALENT_KNIGHT_2 = "dragon_knight_talent_knight_2";
        public const string DRAGON_KNIGHT_TALENT_KNIGHT_3 = "dragon_knight_talent_knight_3";
        public const string DRAGON_KNIGHT_TALENT_MAGE_1 = "dragon_knight_talent_mage_1";
        public const string DRAGON_KNIGHT_TALENT_MAGE_2 = "dragon_knight_talent_mage_2";
        public const string DRAGON_KNIGHT_TALENT_MAGE_3 = "dragon_knight_talent_mage_3";

        public const string WARRIOR_ATTACK = "warrior_attack";
        public const string WARRIOR_SPLASH = "warrior_splash";
        public const string KNIGHT_HEAL = "knight_heal";
        public const string KNIGHT_DEFEND = "knight_defend";
        public const string MAGE_ATTACK = "mage_attack";
        public const string MAGE_AREA = "mage_area";
    }

    /// <summary>
    /// String values for the magic_type column.
    /// </summary>
    public struct MagicType
    {
        public const string PHYSICS = "physics";
        public const string NATURE = "nature";
        public const string FIRE = "fire";
        public const string WATER = "water";
    }

    public int internalId;

    [Config(Name = "id")]
    public string ID;
    [Config(Name = "tree_id")]
    public int talentTreeInternalId;
    [Config(Name = "level")]
    public int level;
	[Config(Name = "active_buff_round")]
	public int activeBuffRound;

    /// <summary>
    /// Not a config column. BuildDB sets it to the number of rows in the same tree, which matches
    /// the top level only when each level has exactly one row. Example: a tree with levels 1 to 5
    /// gives 5.
    /// </summary>
    public int maxLevel;
    [Config(Name = "power")]
    public int power;
    [Config(Name = "image")]
    public string image;
    [Config(Name = "skill_priority")]
    public int _priority;

	[Config(Name = "tier")]
	public int tier;

    /// <summary>
    /// Requirements and Benefits are parsed with custom types. The tree queries read require only
    /// from the lowest-level row.
    /// </summary>
    [Config(Name = "Requirements", CustomParse = true, CustomType = typeof(Requirements))]
    public Requirements require;
    [Config(Name = "Benefits", CustomParse = true, CustomType = typeof(Benefits))]
    public Benefits benefit;

    [Config(Name = "active_time")]
    public int activeTime;
    [Config(Name = "mana_cost")]
    public int manaCost;
    [Config(Name = "active_value_1")]
    public float activeValue1;
    [Config(Name = "active_value_2")]
    public float activeValue2;
    [Config(Name = "active_value_3")]
    public float activeValue3;
    [Config(Name = "active_type")]
    public string activeType;
    [Config(Name = "magic_type")]
    public string magicType;
    [Config(Name = "cd_time")]
    public int cdTime;
    [Config(Name = "name")]
    public string name;
    [Config(Name = "description")]
    public string description;
    [Config(Name = "type")]
    public int type;
    [Config(Name = "active_buff_id_1")]
    public int buffId;

    public int Priority
    {
        get { return _priority; }
    }

    public string imagePath
    {
        get
        {
            return string.Format("Texture/DragonKnight/TalentIcons/{0}", image);
        }
    }

    /// <summary>
    /// Seconds are converted and truncated. Example: 150 seconds gives 2.5, which becomes 2.
    /// </summary>
    public int ActiveTimeInMinutes
    {
        get
        {
            return (int)(activeTime / 60.0f);//设计表里的时间单位是秒
        }
    }

    /// <summary>
    /// Example: 5400 seconds gives 1.5 hours, which truncates to 1.
    /// </summary>
    public int CdTimeInHour
    {
        get
        {
            return (int)(cdTime / 3600.0f);//设计表里的时间单位是秒
        }
    }

    public string LocName
    {
        get
        {
            // A null key returns an empty string instead of being passed to XLAT.
            if (name == null)
                return string.Empty;
            return Utils.XLAT(name);
        }
    }

    public string Description
    {
        get
        {
            if (description == null)
                return string.Empty;
            // Returns the raw description key. LocDescription is the form that fills in parameters
            // and localizes it.
            return description;
        }
    }

    public string LocDescription
    {
        get
        {
            // Parameters "1" and "3" are scaled by 100 for percent text, so 0.15 becomes about 15.
            // Parameter "2" is passed unscaled, and "4" is the buff round count.
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("1", (this.activeValue1 * 100).ToString());
            para.Add("2", this.activeValue2.ToString());
            para.Add("3", (this.activeValue3 * 100).ToString());
			para.Add("4", this.activeBuffRound.ToString());
			return ScriptLocalization.GetWithPara(this.Description, para, true);
        }
    }

    public string TitleName
    {
        get
        {
            return LocName;
        }
    }

    public bool IsHeal()
    {
        return activeType == ActiveType.KNIGHT_HEAL;
    }

    public bool AutoTriggerCheck()
    {
        // True only for these five fixed ID strings.
        return ID == "knight_talent_knight_active_skill_1_1" || ID == "knight_talent_knight_active_skill_2_1" || ID == "knight_talent_knight_active_skill_3_1"
            || ID == "knight_talent_warrior_active_skill_1_1" || ID == "knight_talent_warrior_active_skill_3_1";
    }

    public bool IsMyself()
    {
        // True only for the three self-targeting activeTypes. Any other value, null included,
        // counts as not self.
        bool isMyself = false;
        switch (activeType)
        {
            case ActiveType.DRAGON_KNIGHT_TALENT_KNIGHT_2:
            case ActiveType.KNIGHT_HEAL:
            case ActiveType.KNIGHT_DEFEND:
                isMyself = true;
                break;
        }
        return isMyself;
    }

    public bool HasDamge()
    {
        // Any talent that is not self-targeting counts as dealing damage.
        return !IsMyself();
    }

    public bool IsSplash()
    {
        return activeType == ActiveType.WARRIOR_SPLASH;
    }

    public bool HasRebound()
    {
        // A positive activeValue3 is what marks a rebound.
        return activeValue3 > 0;
    }

    public bool IsSingleAttack()
    {
        // Single target unless activeType is MAGE_AREA or WARRIOR_SPLASH. A null activeType
        // matches no case and stays single.
        bool isSingle = true;
        switch (activeType)
        {
            case ActiveType.MAGE_AREA:
            case ActiveType.WARRIOR_SPLASH:
                isSingle = false;
                break;
        }
        return isSingle;
    }
}

public class ConfigDragonKnightTalent
{
    Dictionary<string, DragonKnightTalentInfo> datas;
    Dictionary<int, DragonKnightTalentInfo> dicByUniqueId;
    /// <summary>
    /// Created in the field initializer and again at the start of BuildDB, so each build starts
    /// from an empty map.
    /// </summary>
    Dictionary<int, List<DragonKnightTalentInfo>> dicByTalentTreeId = new Dictionary<int, List<DragonKnightTalentInfo>>();
    ConfigParse parse = new ConfigParse();

    /// <summary>
    /// 创建数据库
    /// </summary>
    /// <param name="res">资源.</param>
    public void BuildDB(object res)
    {
        // A new map on each build replaces the old grouping.
        dicByTalentTreeId = new Dictionary<int, List<DragonKnightTalentInfo>>();
        parse.Parse<DragonKnightTalentInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);

        if (dicByUniqueId != null)
        {
            Dictionary<int, DragonKnightTalentInfo>.ValueCollection.Enumerator it = dicByUniqueId.Values.GetEnumerator();
            while (it.MoveNext())
            {
                // A tree's list is created only when its first row is added, so every list has at
                // least one entry.
                if (!dicByTalentTreeId.ContainsKey(it.Current.talentTreeInternalId))
                {
                    dicByTalentTreeId.Add(it.Current.talentTreeInternalId, new List<DragonKnightTalentInfo>());
                }
                dicByTalentTreeId[it.Current.talentTreeInternalId].Add(it.Current);
            }

            Dictionary<int, List<DragonKnightTalentInfo>>.ValueCollection.Enumerator it2 = dicByTalentTreeId.Values.GetEnumerator();
            while (it2.MoveNext())
            {
                // Compares y to x, so levels sort descending. Example: levels 1, 3, 2 become 3, 2,
                // 1.
                it2.Current.Sort(delegate (DragonKnightTalentInfo x, DragonKnightTalentInfo y) { return y.level.CompareTo(x.level); });
            }

            Dictionary<int, List<DragonKnightTalentInfo>>.ValueCollection.Enumerator it3 = dicByTalentTreeId.Values.GetEnumerator();
            while (it3.MoveNext())
            {
                // Runs after grouping, because the count is final only once every row is in its
                // tree.
                for (int i = 0; i < it3.Current.Count; i++)
                {
                    it3.Current[i].maxLevel = it3.Current.Count;
                }
            }
        }
    }

    /// <summary>
    /// Relies on the descending sort, so index 0 is the tree's highest level.
    /// </summary>
    public DragonKnightTalentInfo GetMaxLevelTalentByTalentTreeId(int talentTreeId)
    {
        if (dicByTalentTreeId.ContainsKey(talentTreeId))
        {
            List<DragonKnightTalentInfo> list = dicByTalentTreeId[talentTreeId];
            // 该talent最高等级的info
            if (list.Count > 0)
                return list[0];
        }
        return null;
    }

    public DragonKnightTalentInfo GetCurrentLevelTalentByTalentTreeId(int talentTreeId)
    {
        if (dicByTalentTreeId.ContainsKey(talentTreeId))
        {
            List<DragonKnightTalentInfo> list = dicByTalentTreeId[talentTreeId];
            // Walks from the highest level down, so it returns the highest owned level, or null
            // when none is owned.
            for (int i = 0; i < list.Count; i++)
            {
                if (DBManager.inst.DB_DragonKnightTalent.IsTalentOwned(list[i].internalId))
                {
                    return list[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取天赋树下最低等级info的requirements
    /// </summary>
    /// <param name="talentTreeId"></param>
    /// <returns></returns>
    public Requirements GetRequirementsByTalentTreeId(int talentTreeId)
    {
        // The last entry is the lowest level, so its requirements gate the whole tree. Lists are
        // never empty, so the index is valid.
        if (dicByTalentTreeId.ContainsKey(talentTreeId))
        {
            List<DragonKnightTalentInfo> list = dicByTalentTreeId[talentTreeId];
            //返回下级技能的需求
            return list[list.Count - 1].require;
        }
        return null;
    }

    /// <summary>
    /// 返回某技能的效果值
    /// </summary>
    /// <param name="internalid"></param>
    /// <returns></returns>
    public string GetBenefitByInternalId(int internalid)
    {
        // An unknown internal id gives "0".
        DragonKnightTalentInfo info = GetDragonKnightTalentInfo(internalid);
        if (info == null) return "0";
        return GetBenefitByStringId(info.ID);
    }

    public string GetBenefitByStringId(string id)
    {
        string ret = null;
        DragonKnightTalentInfo info = GetDragonKnightTalentInfo(id);
        // Gives "0" when the id is unknown or the row has no benefit pairs.
        if (info == null || info.benefit.GetBenefitsPairs().Count < 1) return "0";
        // The tree's ID is the prefix used to rebuild the id of each level row below.
        string talentId = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(info.talentTreeInternalId).ID;

        Benefits.BenefitValuePair benfitPair = info.benefit.GetBenefitsPairs()[0];
        PropertyDefinition.FormatType type = benfitPair.type;
        if (type == PropertyDefinition.FormatType.Percent)
        {
            float ld = 0f;
            // Adds the first benefit value of levels 1 through info.level. Example: with level 3
            // and values 0.05, 0.05 and 0.1, the sum is 0.2.
            for (int i=1; i<= info.level;i++) 
            {
                DragonKnightTalentInfo temp = GetDragonKnightTalentInfo(talentId + "_" + i);
                ld = ld + temp.benefit.GetBenefitsPairs()[0].value;
            }
            // Rounds to three decimals, half up for positive values. Example: 0.12345 becomes
            // 123.95, which truncates to 123 and gives 0.123.
            ld = ((int)(ld * 1000 + 0.5F) / 1000F);
            ret = ld.ToString();
        }
        else if (type == PropertyDefinition.FormatType.Integer)
        {
            int sum = 0;
            for (int i = 1; i <= info.level; i++)
            {
                DragonKnightTalentInfo temp = GetDragonKnightTalentInfo(talentId + "_" + i);
                // Each level's value is truncated before adding. Example: 2.7 and 3.2 add to 2 + 3
                // = 5.
                sum = sum + (int)temp.benefit.GetBenefitsPairs()[0].value;
            }
            ret = sum.ToString();
        }

        // Format types other than Percent and Integer leave the result null.
        return ret;
    }

    //返回第一个加成的类型
    public PropertyDefinition.FormatType GetBenefitTypeByStringId(string id)
    {
        // Returns Invalid when the id is unknown or the row has no benefit pairs, and otherwise
        // the type of the first pair.
        DragonKnightTalentInfo info = GetDragonKnightTalentInfo(id);
        if (info == null) return PropertyDefinition.FormatType.Invalid;
        if (info.benefit.GetBenefitsPairs().Count < 1) return PropertyDefinition.FormatType.Invalid;

        Benefits.BenefitValuePair benfitPair = info.benefit.GetBenefitsPairs()[0];
        return benfitPair.type;
    }

    public string GetIncreaseBenefitByInternalId(int internalid)
    {
        DragonKnightTalentInfo info = GetDragonKnightTalentInfo(internalid);
        // Resolves the internal id to the string ID and uses the same formatting as the string
        // overload.
        return GetIncreaseBenefitByStringId(info.ID);
    }

    /// <summary>
    /// 返回技能升一级时的效果值
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetIncreaseBenefitByStringId(string id)
    {
        string ret = null;
        DragonKnightTalentInfo info = GetDragonKnightTalentInfo(id);
        if (info == null || info.benefit.GetBenefitsPairs().Count < 1) return "0";

        // Uses only this row's first value, not the running sum from lower levels. Example: a
        // level 3 row worth 0.1 gives "0.1".
        Benefits.BenefitValuePair benefitPair = info.benefit.GetBenefitsPairs()[0];
        PropertyDefinition.FormatType type = benefitPair.type;
        if (type == PropertyDefinition.FormatType.Percent)
        {
            float ld = benefitPair.value;
            ret = ld.ToString();
        }
        else if (type == PropertyDefinition.FormatType.Integer)
        {
            // Integer values are truncated, so 2.7 gives "2". Other format types return null.
            ret = ((int)benefitPair.value).ToString();
        }

        return ret;
    }

    /// <summary>
    /// 清空数据
    /// </summary>
    public void Clear()
    {
        // Sets all three maps to null. Afterwards the int lookup returns null, while the string
        // lookup and the tree queries need BuildDB again.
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

        if (dicByTalentTreeId != null)
        {
            dicByTalentTreeId.Clear();
            dicByTalentTreeId = null;
        }
    }

    public DragonKnightTalentInfo GetDragonKnightTalentInfo(int internalId)
    {
        // Checks for the null state that Clear leaves behind.
        if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }

        return null;
    }

    public DragonKnightTalentInfo GetDragonKnightTalentInfo(string id)
    {
        // Unlike the int overload, this needs datas to be present.
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }

        return null;
    }

    //检查技能树的前置技能要求
    public bool IsTalentTreeRequirementsComplete(int talentTreeId)
    {
        // Requirements come from the tree's lowest level. If they are absent or empty, the tree is
        // treated as open.
        Requirements requir = GetRequirementsByTalentTreeId(talentTreeId);
        if (requir == null || requir.requires == null || requir.requires.Count == 0)//互不依赖
        {
            return true;
        }
        else
        {
            //条件之间是or关系，并且依赖的具体等级只判断等级有无，不管具体等级
            var it = requir.requires.Keys.GetEnumerator();
            while (it.MoveNext())
            {
                // Requirement keys must be numeric internal ids, because int.Parse throws on
                // anything else. The first owned one returns true.
                if (DBManager.inst.DB_DragonKnightTalent.IsTalentOwned(int.Parse(it.Current)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 按type查找已有数据的技能
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<DragonKnightTalentInfo> GetDragonKnightActiveSkillsByType(int type)
    {
        List<DragonKnightTalentInfo> listRet = new List<DragonKnightTalentInfo>();
        // Scans every row. A row is included only if its type matches and DB_DragonKnightTalent
        // has an entry for it. The order follows the dictionary's enumeration.
        foreach (var kvp in dicByUniqueId)
        {
            DB.DragonKnightTalentData talent = DBManager.inst.DB_DragonKnightTalent.Get(kvp.Value.internalId);
            if (kvp.Value.type == type && talent != null)
            {
                listRet.Add(kvp.Value);
            }
        }
        return listRet;
    }

    //返回技能栏位数
    public int GetDragonKnightUnlockedSkillSlotsCount()
    {
        // The slot count is a base value of 1 passed through the "calc_dragon_knight_skill_equip"
        // benefit calculation.
        return ConfigManager.inst.DB_BenefitCalc.GetFinalData(1, "calc_dragon_knight_skill_equip");
    }
}
