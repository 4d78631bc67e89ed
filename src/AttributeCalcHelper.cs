/*
 * Computes dragon knight stat values by passing a base number through configured benefit formulas.
 * Each Calc entry point first builds one benefit map. It sums the buffs' benefits with Combine,
 * then adds the knight's own Benefits, depending on isEvil and who owns the knight. GetBenefitKey
 * turns the stat type into a formula id. GetFinalData reads that id's config row, sums the
 * benefits named in its two parameter lists and applies the row's formula. The out-of-battle
 * properties at the end add primary-stat contributions scaled by configured rates, then apply a
 * percent bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;


public class AttributeCalcHelper
{
   

    /// <summary>
    /// Maps short attribute strings to the longer names used inside benefit and formula ids.
    /// Strings with no entry are used unchanged by each lookup below.
    /// </summary>
    private Dictionary<string, string> _attributes2Benefits = new Dictionary<string, string>();
    /// <summary>
    /// Private, so the table is filled once, by the lazily created Instance. Dictionary.Add throws
    /// on a repeated key, so each short string may appear only once.
    /// </summary>
    private AttributeCalcHelper()
    {
        _attributes2Benefits.Add("str", "strength");
        _attributes2Benefits.Add("int", "intelligent");
        _attributes2Benefits.Add("arm", "armor");
        _attributes2Benefits.Add("con", "constitution");
        _attributes2Benefits.Add("atk", "attack");
        _attributes2Benefits.Add("mtk", "magic");
        _attributes2Benefits.Add("def", "defence");
        _attributes2Benefits.Add("hp", "health");
        _attributes2Benefits.Add("sp", "speed");
        _attributes2Benefits.Add("reb", "rebound");
        _attributes2Benefits.Add("mp", "mana");
        _attributes2Benefits.Add("hp_re", "health_recover");
        _attributes2Benefits.Add("mp_re", "mana_recover");
        _attributes2Benefits.Add("ftk", "fire_power");
        _attributes2Benefits.Add("wtk", "water_power");
        _attributes2Benefits.Add("ntk", "nature_power");
        _attributes2Benefits.Add("sta", "dungeon_stamina");
        _attributes2Benefits.Add("bag", "bag_capacity");
        _attributes2Benefits.Add("load", "load");
        _attributes2Benefits.Add("init_sta", "addition_stamina_count");
        _attributes2Benefits.Add("init_mp", "addition_mana_count");
        _attributes2Benefits.Add("init_hp", "addition_health_count");
        _attributes2Benefits.Add("sta_eff", "addition_stamina_effect");
        _attributes2Benefits.Add("mana_eff", "addition_mana_effect");
        _attributes2Benefits.Add("hp_eff", "addition_health_effect");
        _attributes2Benefits.Add("skill_lim", "skill_equip");
    }

	 private static AttributeCalcHelper _instance = null;
    /// <summary>
    /// Created on first access and kept from then on.
    /// </summary>
    public static AttributeCalcHelper Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new AttributeCalcHelper();
            }
            return _instance;
        }

    }   

    /// <summary>
    /// Only MP and Health read the live dungeon value; every other type returns 0 before the
    /// dungeon data is touched. The Type2String result is used as the dungeon key directly, without
    /// the benefit-name mapping.
    /// </summary>
    public int GetCurrentAttibuteValueInDungen(DragonKnightAttibute.Type type, long uid =0)
    {
        if(type != DragonKnightAttibute.Type.MP && type != DragonKnightAttibute.Type.Health)
        {
            return 0;
        }
        DragonKnightDungeonData dataDungen =  DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(uid);
        string key = DragonKnightAttibute.Type2String(type);
        return dataDungen.GetAttribute(key);
    }



    /// <summary>
    /// 读取美术资源中的值--> db中的值
    /// </summary>
    public string GetAttributes2Benefitkey(string key)
    {
        // Falls back to the input itself, so "hp" gives "health" but a string with no entry comes
        // back unchanged.
        string value = key;
        if(_attributes2Benefits.ContainsKey(key))
        {
            value = _attributes2Benefits[key];
        }
        return value;

    }

    /// <summary>
    /// 得到key
    /// </summary>
    public string GetBenefitKey(DragonKnightAttibute.Type type, bool isInBattle = true)
    {
        // The two prefixes select different formula rows for the same stat. A type string "hp"
        // becomes "calc_dragon_knight_inbattle_health" in battle or "calc_dragon_knight_health"
        // outside it.
        string key = string.Format("calc_dragon_knight_");
        if(isInBattle)
        {

            key = string.Format("calc_dragon_knight_inbattle_");
        }

        string value = DragonKnightAttibute.Type2String(type);
        if(_attributes2Benefits.ContainsKey(value))
        {
            value = _attributes2Benefits[value];
        }
        string str = key +value;
        return str;
    }

    //在战斗里需要的值
    public int CalcAttributeInBattleFromOutBattle(float baseValue, DragonKnightAttibute.Type type, bool isEvil = false, List<BattleBuff> buffs = null, DragonKnightData data = null)
    {
        // Only the in-battle formula is applied to baseValue here. Unlike CalcAttributeInBattle,
        // the out-of-battle formula is not run first.
        Dictionary<string, float> buffBenefit = null;

        // A null data is replaced with the knight record from the database before its Benefits are
        // read.
        if(data ==  null)
        {
            data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
        }

        // Buff benefits are summed first, so two buffs each giving 0.1 on the same key yield 0.2.
        if (buffs != null)
        {
            for (int i = 0; i < buffs.Count; i++)
            {

                var buff = buffs[i];
                buffBenefit = Combine(buffBenefit, buff.Benefits);
            }
        }

        // With isEvil false the knight's own benefits are added. With isEvil true they are added
        // only when the knight belongs to another user. The local player's knight on the evil side
        // therefore gets buff benefits alone.
        if (isEvil == false)
        {
            buffBenefit = Combine(data.Benefits, buffBenefit);
        }
        else
        {
            if(data != null)
            {
                if(data.UserId != PlayerData.inst.uid)
                {
                   buffBenefit = Combine(data.Benefits, buffBenefit);
                }

            }

        }

        string str = GetBenefitKey(type);

        // Rounded up, so 10.2 becomes 11.
        float result = GetFinalData(baseValue, str, buffBenefit);
        return (int)(Mathf.CeilToInt(result));
    }



    /// <summary>
    /// Runs two formulas in order, both reading the same merged benefits. First the out-of-battle
    /// row runs through CalcAttribute, which already rounds up to an int. Then the in-battle row
    /// runs on that result.
    /// </summary>
    public int CalcAttributeInBattle(float baseValue, DragonKnightAttibute.Type type, bool isEvil = false, List<BattleBuff> buffs = null, DragonKnightData data = null)
    {
        Dictionary<string, float> buffBenefit = null;

       if(data ==  null)
        {
            data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
        }

        if(buffs != null)
        {
            for(int i=0; i< buffs.Count; i++)
            {
                BattleBuff buff = buffs[i];
                buffBenefit = Combine(buffBenefit, buff.Benefits);
            }
        }

        if(isEvil == false)
        {
            buffBenefit = Combine(data.Benefits, buffBenefit);
        }
        else
        {
            if(data != null)
            {
                if(data.UserId != PlayerData.inst.uid)
                {
                    buffBenefit = Combine(data.Benefits, buffBenefit);
                }

            }

        }

        // Overwriting baseValue is what makes the in-battle formula start from the out-of-battle
        // result.
        baseValue = CalcAttribute(baseValue, type, buffBenefit);

        string str = GetBenefitKey(type);

        float result = GetFinalData(baseValue, str, buffBenefit);
        return (int)(Mathf.CeilToInt(result));
    }

    /// <summary>
    /// Merges benefits like the in-battle methods but applies only the out-of-battle formula row.
    /// </summary>
    public int CalcAttributeOutBattle(float baseValue, DragonKnightAttibute.Type type, bool isEvil= false, List<BattleBuff> buffs = null, DragonKnightData data = null)
    {
         Dictionary<string, float> buffBenefit = null;

        if(data ==  null)
        {
            data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
        }

        if(buffs != null)
        {
            for(int i=0; i< buffs.Count; i++)
            {
                BattleBuff buff = buffs[i];
                buffBenefit = Combine(buffBenefit, buff.Benefits);
            }
        }

        if(isEvil == false)
        {
            buffBenefit = Combine(data.Benefits, buffBenefit);
        }
        else
        {
            if(data != null)
            {
                if(data.UserId != PlayerData.inst.uid)
                {
                    buffBenefit = Combine(data.Benefits, buffBenefit);
                }

            }

        }



        baseValue = CalcAttribute(baseValue, type, buffBenefit);
        return (int)(Mathf.CeilToInt(baseValue));      
    }

    /// <summary>
    /// Scales by one plus the stat's percent benefit for the local knight with no buffs, then
    /// rounds up. A percent of 0.2 turns 100 into 120.
    /// </summary>
    private int AddPercent(float baseValue, DragonKnightAttibute.Type type)
    {
        bool isEvil =false;
        List<BattleBuff> buffs = null;

        float percent = Instance.GetAttributePercent(type, isEvil, buffs, null);
        baseValue = (1+percent) * baseValue;
        return (int)(Mathf.CeilToInt(baseValue));  
    }

    /// <summary>
    /// Returns how much a primary stat adds to a derived stat. The primary value goes through its
    /// own out-of-battle formula, then is multiplied by the rate configured for that pair. A zero
    /// base returns 0 before any lookup.
    /// </summary>
    protected float  GetOutBattleAttibutePlus(float baseValue, DragonKnightAttibute.Type targetType, DragonKnightAttibute.Type type)
    {

        if(baseValue == 0)
        {
            return 0;
        }

        float ret = 0;
        bool isEvil  = false;
        List<BattleBuff> buffs = null;

        int value =  Instance.CalcAttributeOutBattle(baseValue, type, isEvil, buffs, null);

        // Only Strong, Intelligence, Armor and Constitution are given a rate row name here.
        float time = 0;
        string key= string.Empty;
        switch(type)
        {
            case DragonKnightAttibute.Type.Strong:
            {
                key = "strength";
                break;
            }
            case DragonKnightAttibute.Type.Intelligence:
            {
                key = "intelligent";
                break;
            }
            case DragonKnightAttibute.Type.Armor:
            {
                key = "armor";
                break;
            }
            case DragonKnightAttibute.Type.Constitution:
            {
                key = "constitution";
                break;
            }
        }

        DragonKnightPropertyRateStaticInfo info = ConfigManager.inst.DBDragonKnightPropertyRate.GetData(key);
        // A missing row, or a target other than Damge, Defense, Health or MagiceDamge, leaves the
        // rate at 0, so the contribution is 0. A value of 20 with a rate of 1.5 gives 30.
        if(info != null)
        {
            switch(targetType)
            {
                case DragonKnightAttibute.Type.Damge:
                {
                    time = info.Attack;
                    break;
                }
                case DragonKnightAttibute.Type.Defense:
                {
                    time = info.Defence;
                    break;
                }
                case DragonKnightAttibute.Type.Health:
                {
                    time = info.Health;
                    break;
                }
                case DragonKnightAttibute.Type.MagiceDamge:
                {
                    time = info.Magic;
                    break;
                }

            }
        }
       ret = value * time;
        return ret;

    }


    /// <summary>
    /// Applies the out-of-battle formula row for the type and rounds up.
    /// </summary>
    private int CalcAttribute(float baseValue, DragonKnightAttibute.Type type, Dictionary<string, float> benefits)
    {
      

        string key = GetBenefitKey(type, false);
        float result = GetFinalData(baseValue, key, benefits);
        return (int)Mathf.CeilToInt(result);
    }


    /// <summary>
    /// SlotLimit comes from the active skill slot count and ignores data. For other types, isEvil
    /// is true exactly when the knight belongs to another user, and the merge rules add the
    /// knight's own benefits in both cases.
    /// </summary>
    public int CalcDragonKnightAttribute(DragonKnightAttibute.Type type, DragonKnightData data = null)
    {

        if( type == DragonKnightAttibute.Type.SlotLimit)
        {
            return DragonKnightUtils.GetActiveSkillSlotCount();
        }
        if(data == null)
        {
            data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
        }

        int baseValue = data.GetAttibute(type);
         bool isIsEvil = (!(data.UserId == PlayerData.inst.uid));
        int value = CalcAttributeOutBattle(baseValue, type, isIsEvil, null, data);
        return value;

    }


    /// <summary>
    /// Returns a key-wise sum of two benefit maps. When one side is null or empty, the other map is
    /// returned as the same instance, not a copy. When both are, a new empty map is returned.
    /// Example: {a:1, b:2} and {b:3, c:4} give {a:1, b:5, c:4}.
    /// </summary>
    private Dictionary<string, float> Combine(Dictionary<string, float> benefits, Dictionary<string, float> buffBenefits)
    {
        Dictionary<string, float> ret = new Dictionary<string, float>();

        if(benefits ==  null || benefits.Count == 0)
        {
            if(buffBenefits !=  null && buffBenefits.Count > 0)
            {
                ret = buffBenefits;
            }
            return ret;
        }

       if(buffBenefits ==  null || buffBenefits.Count == 0)
        {
            if(benefits !=  null && benefits.Count > 0)
            {
                ret = benefits;
            }
            return ret;
        }


        foreach (string key in benefits.Keys)
        {
            float value = benefits[key];

            if(buffBenefits.ContainsKey(key))
            {
                value += buffBenefits[key];
            }
            ret.Add(key, value);

        }


        // Adds the keys only the second map has; shared keys were already summed above.
        foreach (string userKey in buffBenefits.Keys)
        {
            float value = buffBenefits[userKey];
            if (!ret.ContainsKey(userKey))
            {
                ret.Add(userKey, value);
            }

        }
        return ret;

    }



    /// <summary>
    /// 传id， 求数据
    /// </summary>
    public float GetFinalDataFromDragonKnightData(float baseValue, string calcId, DragonKnightData data = null)
    {
       // Uses only the knight's own benefits, with no buffs.
       if(data == null)
       {
            data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
       }
       return GetFinalData(baseValue, calcId, data.Benefits);
    }

    /// <summary>
    /// A missing config row returns baseValue unchanged.
    /// </summary>
    public float GetFinalData(float baseValue, string benefitCalcID, Dictionary<string, float> benefit)
    {
        BenefitCalcInfo info =  ConfigManager.inst.DB_BenefitCalc.GetData(benefitCalcID);
        if(info == null)
        {
            return baseValue;
        }


        // Each parameter list names benefit ids whose values are summed. Null or empty entries are
        // skipped, and ids absent from the map count as 0.
        float param1Value = 0;
        float param2Value = 0;
        if(info.param1 != null)
        {
            for(int i=0; i<info.param1.Length; i++)
            {
                if(string.IsNullOrEmpty(info.param1[i]))
                {
                    continue;
                }
                param1Value += GetBenefit(info.param1[i], benefit);
            }
        }

        if (info.param2 != null)
        {
            for (int i = 0; i < info.param2.Length; i++)
            {
                if (string.IsNullOrEmpty(info.param2[i]))
                {
                    continue;
                }
                param2Value += GetBenefit(info.param2[i], benefit);
            }
        }

        // Only formulas 1, 2 and 4 change the value; any other number returns baseValue unchanged.
        switch (info.formula)
        {
            case 1:
                {
                    baseValue = BenefitCalcInfo.BenefitFormula1(baseValue, param1Value, param2Value);
                    break;
                }
            case 2:
                {
                    baseValue = BenefitCalcInfo.BenefitFormula2(baseValue, param1Value, param2Value);
                    break;
                }
            case 4:
                {
                    baseValue = BenefitCalcInfo.BenefitFormula4(baseValue, param1Value, param2Value);
                    break;
                }
        }



        return baseValue;

    }



    /// <summary>
    /// Merges benefits like the Calc methods and returns the raw percent value for the stat. For
    /// example, a type string "hp" reads "prop_dragon_knight_health_percent".
    /// </summary>
    public float GetAttributePercent(DragonKnightAttibute.Type type, bool isEvil = false, List<BattleBuff> buffs = null, DragonKnightData data = null)
    {
        Dictionary<string, float> buffBenefit = null;

        if(data ==  null)
        {
            data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
        }

        if(buffs != null)
        {
            for(int i=0; i< buffs.Count; i++)
            {
                BattleBuff buff = buffs[i];
                buffBenefit = Combine(buffBenefit, buff.Benefits);
            }
        }

        if(isEvil == false)
        {
            buffBenefit = Combine(data.Benefits, buffBenefit);
        }
        else
        {
            if(data != null)
            {
                if(data.UserId != PlayerData.inst.uid)
                {
                    buffBenefit = Combine(data.Benefits, buffBenefit);
                }

            }

        }

        string str = DragonKnightAttibute.Type2String(type);
        if(_attributes2Benefits.ContainsKey(str))
        {
            str = _attributes2Benefits[str];
        }
        str = string.Format("prop_dragon_knight_{0}_percent", str);
        return GetBenefit(str, buffBenefit);
    }

    /// <summary>
    /// Tries the exact id, then the short id from the local benefit table. Returns 0 if neither is
    /// present or the map is null or empty.
    /// </summary>
    private float GetBenefit(string key, Dictionary<string, float> benefit)
    {
        if(benefit  == null  || benefit.Count == 0)
        {
            return 0;
        }
        if(benefit.ContainsKey(key))
        {
            return benefit[key];
        }

        string shortKey = DBManager.inst.DB_Local_Benefit.GetShortID(key);
        if (!string.IsNullOrEmpty(shortKey))
        {
            if(benefit.ContainsKey(shortKey))
            {
                return benefit[shortKey];
            }
         
        }

        return 0;

 
    }
    /// <summary>
    /// Stored damage plus the strength and intelligence contributions, then the damage percent
    /// bonus.
    /// </summary>
    public int DragonKnightOutBattleAttackAttribute
    {
        get
        {
            DragonKnightData data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
            int baseStr =  data.GetAttibute(DragonKnightAttibute.Type.Strong);
            int baseInt = data.GetAttibute(DragonKnightAttibute.Type.Intelligence);
           float value = data.GetAttibute(DragonKnightAttibute.Type.Damge) + GetOutBattleAttibutePlus(baseStr, DragonKnightAttibute.Type.Damge, DragonKnightAttibute.Type.Strong) + GetOutBattleAttibutePlus(baseInt, DragonKnightAttibute.Type.Damge, DragonKnightAttibute.Type.Intelligence);
            return AddPercent(value, DragonKnightAttibute.Type.Damge);
        }

    }

    /// <summary>
    /// Only intelligence contributes here.
    /// </summary>
    public int DragonKnightOutBattleMagicAttackAttribute
    {
        get
        {
            DragonKnightData data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
            int baseInt = data.GetAttibute(DragonKnightAttibute.Type.Intelligence);
            float value = data.GetAttibute(DragonKnightAttibute.Type.MagiceDamge) + GetOutBattleAttibutePlus(baseInt, DragonKnightAttibute.Type.MagiceDamge, DragonKnightAttibute.Type.Intelligence);
            return AddPercent(value, DragonKnightAttibute.Type.MagiceDamge);


        }
    }

    /// <summary>
    /// Armor is the only primary stat feeding defence.
    /// </summary>
    public int DragonKnightOutBattleDefenceAttribute
    {
        get
        {
            DragonKnightData data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
            int baseArm =  data.GetAttibute(DragonKnightAttibute.Type.Armor);
            float value = data.GetAttibute(DragonKnightAttibute.Type.Defense) + GetOutBattleAttibutePlus(baseArm, DragonKnightAttibute.Type.Defense, DragonKnightAttibute.Type.Armor);
            return AddPercent(value, DragonKnightAttibute.Type.Defense);
        }
    }

    /// <summary>
    /// Constitution is the only primary stat feeding health.
    /// </summary>
    public int DragonKnightOutBattleHealthAttribute
    {
        get
        {
            DragonKnightData data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
            int baseConstitution =  data.GetAttibute(DragonKnightAttibute.Type.Constitution);
            float value = data.GetAttibute(DragonKnightAttibute.Type.Health) + GetOutBattleAttibutePlus(baseConstitution, DragonKnightAttibute.Type.Health, 
                DragonKnightAttibute.Type.Constitution);
            return AddPercent(value, DragonKnightAttibute.Type.Health);
        }
    }

	/// <summary>
	/// Stored MP with no formula, contribution or percent applied.
	/// </summary>
	public long DragonKnightOutBattleManaAttribute
    {
        get
        {
            DragonKnightData data = DBManager.inst.DB_DragonKnight.GetDragonKnightData();
            return data.GetAttibute(DragonKnightAttibute.Type.MP);
        }
    }


}
