/*
 * Loads benefit-calc rows from a header-indexed Hashtable into two maps (internal ID to row,
 * string ID to internal ID) and applies them to base values. For a given calc ID, GetFinalData
 * sums the local-benefit totals of the row's Para1s and Para2s benefit IDs into p1 and p2. It adds
 * kingdom-buff and, when option flags ask for them, dragon contributions through GetOptionValue.
 * It then runs the row's numbered formula. GetUnitFinalData builds one calc ID per troop stat from
 * the unit's class and passes each base stat through GetFinalData. BuildDB must run before any
 * lookup, and Clear empties both maps.
 */
using System.Collections.Generic;
using System.Collections;
using DB;
/// <summary>
/// Config benefit calc.
/// </summary>
public class ConfigBenefitCalc
{
	/// <summary>
	/// Calc-entry IDs in the same "calc_..." form that GetFinalData takes as its string ID.
	/// </summary>
	public class ConfigBenefitCalcConst
	{
        public const string CALC_RESEARCH_TIME = "calc_research_time";
        public const string CALC_HEALING_CAPACITY = "calc_healing_capacity";
        public const string CALC_TRAP_CAPACITY = "calc_trap_capacity";
        public const string CALC_CITY_DEFENSE = "calc_city_defense";
	}

    /// <summary>
    /// Bit flags that can be OR-ed together. The five dragon flags (0x01 to 0x10) are read by
    /// GetOptionValue. excludeArtifact and excludeTitle are read by GetFinalData to subtract those
    /// parts from each benefit total.
    /// </summary>
    public enum CalcOption
    {
        none        = 0x00,
        dragonAttack = 0x01,
        dragonDefense = 0x02,
        dragonGather = 0x04,
        dragonAttackMonster = 0x08,
        dragonAll = 0x10,
        excludeArtifact = 0x40,
        excludeTitle = 0x80

    }

    /// <summary>
    /// Number of low bits GetOptionValue scans (1&lt;&lt;0 through 1&lt;&lt;4), which covers
    /// exactly the five dragon flags; the exclude flags at 0x40 and 0x80 lie outside this range.
    /// </summary>
    private const int CALC_OPTION_COUNT = 5;
    /// <summary>
    /// Sets all eight stat bits from upkeep (0x01) to speed (0x80), so GetUnitFinalData computes
    /// every field by default; count (0x100) is not included.
    /// </summary>
    public const UnitCalcType ALL_CALC = (UnitCalcType)0x000000ff;
    /// <summary>
    /// Flags that GetUnitFinalData tests one by one to decide which UnitFinalStruct fields to
    /// compute.
    /// </summary>
    public enum UnitCalcType
    {
        upkeep = 0x01,
        trainingTime = 0x02,
        healingTime = 0x04,
        health = 0x08,
        attack = 0x10,
        defense = 0x20,
        load = 0x40,
        speed = 0x80,
        count = 0x100
    }


    public struct CalcID
    {
        public const string RESEARCH_TIME = "";
        public const string MARCH_TIME = "";
    }

    /// <summary>
    /// Per-stat results of GetUnitFinalData. The time, health, attack and defense values are
    /// truncated to int; upkeep, load and speed stay float.
    /// </summary>
    public struct UnitFinalStruct
    {
        public float upkeep;
        public int trainingTime;
        public int healingTime;
        public int health;
        public int attack;
        public int defense;
        public float load;
        public float speed;
    }

	//data send from backand should have type benefit_calc
	public Dictionary<int, BenefitCalcInfo> datas;
    /// <summary>
    /// Maps a row's string ID to its internal ID, which then indexes datas; GetData(string) and so
    /// every GetFinalData call go through it.
    /// </summary>
    private Dictionary<string, int> dicByUniqueId;

    /// <summary>
    /// Start index for Substring on Troop_Class_ID: the first six characters are dropped and the
    /// rest becomes the middle part of each unit calc key.
    /// </summary>
    private const int TROOP_CLASS_HEAD_INDEX = 6;

    /// <summary>
    /// Unit calc keys are built as "calc_{class}_{tail}", e.g. class "xyz" with the attack tail
    /// gives "calc_xyz_attack".
    /// </summary>
    private const string UNIT_HEAD_CALC = "calc";
    private const string UNIT_TAIL_UPKEEP = "upkeep";
    private const string UNIT_TAIL_TRAINING_TIME = "training_time";
    private const string UNIT_TAIL_HEALING_TIME = "healing_time";
    private const string UNIT_TAIL_HEALTH = "health";
    private const string UNIT_TAIL_ATTACK = "attack";
    private const string UNIT_TAIL_DEFENSE = "defense";
    private const string UNIT_TAIL_LOAD = "load";
    private const string UNIT_TAIL_SPEED = "speed";

    public ConfigBenefitCalc()
	{
		datas = new Dictionary<int, BenefitCalcInfo>();
        dicByUniqueId = new Dictionary<string, int>();	
	}

	/// <summary>
	/// Builds the database.
	/// </summary>
	/// <param name="res">Res.</param>
	public void BuildDB(object res)
	{
		// A res that is not a Hashtable, or one without an ArrayList under "headers", is logged
		// and leaves both maps unchanged.
		Hashtable configData = res as Hashtable;
		if (configData == null)
		{
			D.error("The Config({0}) load error ; res is not a hashtable or not exsit", this.GetType());
			return;
		}
        ArrayList headers = configData["headers"] as ArrayList;
		if (headers == null)
		{
			D.error("The Config({0}) load error ; headers is not a hashtable or not exsit", this.GetType());
			return;
		}
		// Column positions come from the header names. The "headers" entry is then removed from
		// the caller's Hashtable, so the loop below sees only row keys; this mutates the passed-in
		// object.
		int idIndex = ConfigManager.GetIndex(headers, "id");
        int formulaIndex = ConfigManager.GetIndex(headers, "formula");
		int param1Index = ConfigManager.GetIndex(headers, "Para1s");
        int param2Index = ConfigManager.GetIndex(headers, "Para2s");
		
		// remove headers
		configData.Remove("headers");
		
		// build data object for each row
		foreach (object key in configData.Keys)
		{
			BenefitCalcInfo data = new BenefitCalcInfo();	

            // Row keys must parse as int, since that value becomes the internal ID; non-numeric
            // keys and non-ArrayList rows are skipped silently.
            if (!int.TryParse(key.ToString(), out data.internalId))
            {
                continue;
            }
			ArrayList row = configData[key] as ArrayList;
			
			if (row == null)
			{
				continue;
			}
            data.ID = ConfigManager.GetString(row, idIndex);

            data.formula = ConfigManager.GetInt(row, formulaIndex);


			// The Para1s cell is a Hashtable of which only the keys are kept, as benefit ID
			// strings; its values are ignored and the order follows Hashtable enumeration. A
			// missing or empty cell leaves param1 null, which GetFinalData treats as contributing
			// nothing.
			Hashtable hash = row[param1Index] as Hashtable;
			if ( hash != null && hash.Count > 0 )
			{
				data.param1 = new string[hash.Count];
				int index = 0;
                foreach (var vk in hash.Keys)
				{
                    data.param1[index] = vk.ToString();
					index++;
				}
			}
			else
			{
				data.param1 = null;
			}

            // Para2s is read the same way into param2, which feeds p2 in GetFinalData.
            hash = row[param2Index] as Hashtable;
			if ( hash != null && hash.Count > 0 )
			{
                data.param2 = new string[hash.Count];
                int index = 0;
                foreach (var vk in hash.Keys)
                {
                    data.param2[index] = vk.ToString();
                    index++;
                }
			}
			else
			{
                data.param2 = null;
			}

            // push to data
            PushData(data.internalId, data.ID, data);		
		}	
	}

    public Dictionary<int, BenefitCalcInfo>.ValueCollection Values
    {
        get { return datas.Values; }
    }

    /// <summary>
    /// The first row with a given internal ID wins, and later duplicates are dropped from both maps
    /// and from ConfigManager. A new internal ID reusing an existing string ID is stored in datas,
    /// but the name map keeps pointing at the first row.
    /// </summary>
    private void PushData(int internalId, string uniqueId, BenefitCalcInfo data)
	{
        if (!datas.ContainsKey(internalId))
        {
            datas.Add(internalId, data);

            if (!dicByUniqueId.ContainsKey(uniqueId))
            {
                dicByUniqueId.Add(uniqueId, internalId);
            }

            ConfigManager.inst.AddData(internalId, data);
        }
	}
	
	public void Clear()
	{
		if(datas != null)
		{
			datas.Clear();
		}
        if (dicByUniqueId != null)
        {
            dicByUniqueId.Clear();
        }
	}

    public BenefitCalcInfo GetData(int internalId)
    {
        if (datas.ContainsKey(internalId))
        { 
		    return datas[internalId];
        }
		return null;
	}

    public BenefitCalcInfo GetData(string uniqueId)
    {
        if (dicByUniqueId.ContainsKey(uniqueId))
        {
            return datas[dicByUniqueId[uniqueId]];
        }
        return null;
    }

	/// <summary>
	/// Truncates the float result toward zero, e.g. base 10 with a result of 14.7 returns 14.
	/// </summary>
	public int GetFinalData( int baseValue, string BenefitCalcID )
	{
        return (int)GetFinalData((float)baseValue, BenefitCalcID);
	}

    public float GetFinalData(float baseValue, string BenefitCalcID)
    {
        return GetFinalData(baseValue, BenefitCalcID, ConfigBenefitCalc.CalcOption.none);
    }

    /// <summary>
    /// Uses the dictionary indexer, so an unknown internal ID throws KeyNotFoundException instead
    /// of returning baseValue.
    /// </summary>
    public float GetFinalData(float baseValue, int BenefitCalcInternalID)
    {
        return GetFinalData(baseValue, datas[BenefitCalcInternalID].ID, ConfigBenefitCalc.CalcOption.none);
    }

   /// <summary>
   /// An unknown calc ID returns baseValue unchanged. Otherwise each non-empty param1 benefit adds
   /// its local total, less its artifact and/or title part when the matching exclude flag is set,
   /// plus GetOptionValue for that property, into p1; param2 feeds p2 the same way.
   /// </summary>
   public float GetFinalData( float baseValue, string BenefitCalcID, ConfigBenefitCalc.CalcOption option)
	{
        BenefitCalcInfo benefitCalcData = GetData(BenefitCalcID);
		if ( benefitCalcData == null )
		{
			return baseValue;
		}
		
        float p1 = 0;
        float p2 = 0;
		
        int opInt = (int)option;
        // Same values as CalcOption.excludeArtifact and CalcOption.excludeTitle; they must be
        // changed together.
        const int excludeArtifact = 0x40;
        const int excludeTitle = 0x80;
        bool exArtifact = (excludeArtifact & opInt) > 0 ;
        bool exTitle = (excludeTitle & opInt) > 0 ;

        if (benefitCalcData.param1 != null)
        {
            for (int i = 0; i < benefitCalcData.param1.Length; ++i)
            {
                if (!string.IsNullOrEmpty(benefitCalcData.param1[i]))
                {
                    var param1Data = DBManager.inst.DB_Local_Benefit.Get(benefitCalcData.param1[i]);
                    p1 += param1Data.total;
                    if (exArtifact)
                    {
                        p1 -= param1Data.artifact.value;
                    }
                    if (exTitle)
                    {
                        p1 -= param1Data.title.value;
                    }
                    // DB_Properties maps the benefit string to the internal ID that GetOptionValue
                    // compares against buff and dragon tables.
                    var pd = ConfigManager.inst.DB_Properties[benefitCalcData.param1[i]];
                    p1 += GetOptionValue(pd.InternalID, option);
                }
            }
        }

        if (benefitCalcData.param2 != null)
        {
            for (int i = 0; i < benefitCalcData.param2.Length; ++i)
            {
                if (!string.IsNullOrEmpty(benefitCalcData.param2[i]))
                {
                    var param2Data = DBManager.inst.DB_Local_Benefit.Get(benefitCalcData.param2[i]);
                    p2 += param2Data.total;
                    if (exArtifact)
                    {
                        p2 -= param2Data.artifact.value;
                    }
                    if (exTitle)
                    {
                        p2 -= param2Data.title.value;
                    }
                    var pd = ConfigManager.inst.DB_Properties[benefitCalcData.param2[i]];
                    p2 += GetOptionValue(pd.InternalID, option);
                }
            }
        }
        

        
		// Only formula numbers 1, 2 and 4 are handled; any other value, including 0 from an empty
		// cell, returns baseValue unchanged.
		switch( benefitCalcData.formula )
		{
		    case 1:
			    return BenefitCalcInfo.BenefitFormula1( baseValue, p1, p2 );
		    case 2:
			    return BenefitCalcInfo.BenefitFormula2( baseValue, p1, p2 );
		    case 4:
			    return BenefitCalcInfo.BenefitFormula4( baseValue, p1, p2 );
		    default:
			    return baseValue;
		}
	}
    /// <summary>
    /// Returns an extra bonus for one property from up to three sources. Dragon-knight benefits
    /// count when any dragon flag is set. Active kingdom buffs count for every option, including
    /// none. Player-dragon tables count per set flag.
    /// </summary>
    private float GetOptionValue(int benefitID, CalcOption config)
    {
        float result = 0;
        if (config != CalcOption.none)
        {
            int cfg = (int)config;
            if (((int)CalcOption.dragonAttack & cfg) > 0 ||
                ((int)CalcOption.dragonDefense & cfg) > 0 ||
                ((int)CalcOption.dragonAttackMonster & cfg) > 0 ||
                ((int)CalcOption.dragonGather & cfg) > 0 ||
                ((int)CalcOption.dragonAll & cfg) > 0)
            {
                // The dragon-knight record is fetched with key 0, and its benefit is looked up by
                // the property's string ID, not its internal ID.
                DragonKnightData dragonData = DBManager.inst.DB_DragonKnight.GetDragonKnightData(0);
                if (dragonData != null)
                {

                    PropertyDefinition pd = ConfigManager.inst.DB_Properties[benefitID];
                    result += dragonData.GetBenefitValue(pd.ID);
                }
            }
        }
        // Each active kingdom buff whose config benefitId equals this property adds its
        // benefitValue. The buff tied to the "after_war_training" king skill is skipped once the
        // player's KingdomTrainLeft is 0 or less.
        if (KingdomBuffPayload.Instance.KingdomBuffDataList != null)
        {
            KingdomBuffPayload.Instance.KingdomBuffDataList.ForEach(x =>
            {
                var data = ConfigManager.inst.DB_KingdomBuff.Get(x.buffId);
                bool isValid = true;
                var theKingSkill = ConfigManager.inst.DB_KingSkill.GetByType("after_war_training");
                if(theKingSkill!=null && theKingSkill.KingdomBuffId == x.buffId)
                {
                    var data_param = DBManager.inst.DB_UserBenefitParam.Get(PlayerData.inst.uid);
                    if (data_param != null && data_param.KingdomTrainLeft <= 0)
                    {
                        isValid = false;
                    }
                }
                if (isValid && data != null && data.benefitId == benefitID)
                {
                    result += x.benefitValue;
                }
            });
        }

        // With no option flags, only the kingdom-buff part is returned, so player-dragon tables
        // are never consulted.
        if (config == CalcOption.none)
        {
            return result;
        }

        DragonData.DragonBenfitsInfo benefit = null;
        if (PlayerData.inst != null && PlayerData.inst.dragonData != null && PlayerData.inst.dragonData.benefits != null)
        {
            benefit = PlayerData.inst.dragonData.benefits;
        }
   
        // Each set dragon bit adds its own table, and the bits add up. For example,
        // dragonAttack|dragonAll (0x11) adds the "attack" table value and also GetBenefit's value,
        // on top of the dragon-knight amount added earlier.
        for (int i = 0; i < CALC_OPTION_COUNT; i ++)
        {
            if (((int)config & (1 << i)) > 0)
            {
                switch (1 << i)
                {
                    case (int)CalcOption.dragonAttack:
                        Dictionary<int, float> attack;
                        if (benefit != null && benefit.datas.TryGetValue(UNIT_TAIL_ATTACK, out attack) && attack != null && attack.ContainsKey(benefitID))
                        {
                            result += attack[benefitID];
                        }                        
                        break;
                    case (int)CalcOption.dragonDefense:
                        Dictionary<int, float> defense;
                        // The dragon defence table is stored under the key "defend", not under
                        // UNIT_TAIL_DEFENSE.
                        if (benefit != null && benefit.datas.TryGetValue("defend", out defense) && defense != null && defense.ContainsKey(benefitID))
                        {
                            result += defense[benefitID];
                        }
                        break;
                    case (int)CalcOption.dragonAttackMonster:
                        Dictionary<int, float> monster;
                        if (benefit != null && benefit.datas.TryGetValue("attack_monster", out monster) && monster != null && monster.ContainsKey(benefitID))
                        {
                            result += monster[benefitID];
                        }
                        break;
                    case (int)CalcOption.dragonGather:
                        Dictionary<int, float> gather;
                        if (benefit != null && benefit.datas.TryGetValue("gather", out gather) && gather != null && gather.ContainsKey(benefitID))
                        {
                            result += gather[benefitID];
                        }
                        break;
                    case (int)CalcOption.dragonAll:
                        if (benefit != null)
                        {
                            result += PlayerData.inst.dragonData.benefits.GetBenefit(benefitID);
                        }
                        break;
                }
            }
        }
        return result;       
    }

    /// <summary>
    /// Gets the benefit percentage from local benefits.
    /// </summary>
    /// <returns>The benefit percentage.</returns>
    /// <param name="BenefitCalcID">Benefit calc I.</param>
    public float GetBenefitPercentage(string BenefitCalcID )
    {
        // Sums only the param1 local totals, with no option flags, exclusions or buff/dragon
        // extras; an unknown ID gives 0.
        BenefitCalcInfo benefitCalcData = GetData(BenefitCalcID);
		if ( benefitCalcData == null )
		{
			return 0;
		}
		float param1 = 0;
		if ( benefitCalcData.param1 != null )
		{
			for ( int i = 0; i < benefitCalcData.param1.Length; ++i )
            {
                if (!string.IsNullOrEmpty(benefitCalcData.param1[i]))
                {
                    param1 += DBManager.inst.DB_Local_Benefit.Get(benefitCalcData.param1[i]).total;
                }
			}
		}
		return param1;
	}

    /// <summary>
    /// Gets the benefit value from local benefits.
    /// </summary>
    /// <returns>The benefit value.</returns>
    /// <param name="BenefitCalcID">Benefit calc I.</param>
    public float GetBenefitValue(string BenefitCalcID)
    {
        // Counterpart of GetBenefitPercentage for param2: a plain sum of local totals, or 0 for an
        // unknown ID.
        BenefitCalcInfo benefitCalcData = GetData(BenefitCalcID);
        if (benefitCalcData == null)
        {
            return 0;
        }
        float param2 = 0;
        if (benefitCalcData.param2 != null)
        {
            for (int i = 0; i < benefitCalcData.param2.Length; ++i)
            {
                if (!string.IsNullOrEmpty(benefitCalcData.param2[i]))
                {
                    param2 += DBManager.inst.DB_Local_Benefit.Get(benefitCalcData.param2[i]).total;
                }
            }
        }
        return param2;
    }

    /// <summary>
    /// One static struct shared by every instance and call. Fields not selected by calcType keep
    /// whatever an earlier call wrote, and an unknown unit returns those earlier values; callers
    /// receive a copy.
    /// </summary>
    private static UnitFinalStruct _unitFinalStruct;

    /// <summary>
    /// Each selected stat is passed through GetFinalData under its own "calc_{class}_{tail}" key
    /// with the same option flags. If no calc row exists for a key, the unit's base value passes
    /// through unchanged, apart from int truncation.
    /// </summary>
    public UnitFinalStruct GetUnitFinalData(string unitId, UnitCalcType calcType = ALL_CALC, CalcOption option = CalcOption.none)
    {
        Unit_StatisticsInfo unitStaticData = ConfigManager.inst.DB_Unit_Statistics.GetData(unitId);
        if (unitStaticData == null)
        {
            D.error("Can't find the {0}'s info", unitId);
            return _unitFinalStruct;
        }

        // Substring throws ArgumentOutOfRangeException if Troop_Class_ID has fewer than six
        // characters.
        string classStr = unitStaticData.Troop_Class_ID.Substring(TROOP_CLASS_HEAD_INDEX);

        if ((calcType & UnitCalcType.upkeep) > 0)
        {
            _unitFinalStruct.upkeep = GetFinalData(unitStaticData.Upkeep, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_UPKEEP), option);
        }
        if ((calcType & UnitCalcType.trainingTime) > 0)
        {
            _unitFinalStruct.trainingTime = (int)GetFinalData((float)unitStaticData.Training_Time, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_TRAINING_TIME), option);
        }
        if ((calcType & UnitCalcType.healingTime) > 0)
        {
            _unitFinalStruct.healingTime = (int)GetFinalData((float)unitStaticData.Heal_Time, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_HEALING_TIME), option);
        }
        if ((calcType & UnitCalcType.health) > 0)
        {
            _unitFinalStruct.health = (int)GetFinalData((float)unitStaticData.Health, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_HEALTH), option);
        }
        if ((calcType & UnitCalcType.attack) > 0)
        {
            _unitFinalStruct.attack = (int)GetFinalData((float)unitStaticData.Attack, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_ATTACK), option);
        }
        if ((calcType & UnitCalcType.defense) > 0)
        {
            _unitFinalStruct.defense = (int)GetFinalData((float)unitStaticData.Defense, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_DEFENSE), option);
        }
        if ((calcType & UnitCalcType.load) > 0)
        {
            _unitFinalStruct.load = GetFinalData((float)unitStaticData.GatherCapacity, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_LOAD), option);
        }
        if ((calcType & UnitCalcType.speed) > 0)
        {
            _unitFinalStruct.speed = GetFinalData(unitStaticData.Speed, string.Format("{0}_{1}_{2}", UNIT_HEAD_CALC, classStr, UNIT_TAIL_SPEED), option);
        }
        return _unitFinalStruct;
    }
}
