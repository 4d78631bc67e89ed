/*
 * Describes one troop unit: stats, training and healing costs, requirements and type fields, plus
 * an internal id, id and class internal id fixed at construction. Resource paths and localization
 * keys are built from ID or Troop_Class_ID by concatenation. Cost members pass base costs through
 * ConfigManager's DB_BenefitCalc with a calc key, so results include benefit modifiers: training
 * costs scale by a count and share one key, while heal costs are per unit, with honor using an
 * alliance hospital key. Train limits combine benefit totals from DBManager with the same
 * calculation step.
 */
using DB;

public class Unit_StatisticsInfo
{
    private int _internalID;
    private string _ID;
    private int _classInternalID;

    public string Troop_Class_ID;
    public string Type;
    public int Troop_Tier;
    public int Power;
    public string Strength_1;
    public string Strength_2;

    public string Weakness_1;
    public string Weakness_2;
    public int Attack_Level;
    public int Defense_Level;
    public int Health_Level;
    public int Speed_Level;
    public string Damage_Type;

    public string Image;
    public string Requirement_ID_1;
    public string Requirement_ID_2;
    public double Requirement_Value_1;
    public double Requirement_Value_2;
    //训练花费
    public int Food;
    public int Wood;
    public int Ore;
    public int Silver;
    public float Upkeep;                           //粮食消耗
    public int Training_Time;
    //治疗花费
    public int Heal_Food;
    public int Heal_Wood;
    public int Heal_Ore;
    public int Heal_Honor;
    public int Heal_Silver;
    public int Heal_Time;

    public int Health;
    public int Attack;
    public int Defense;
    public int GatherCapacity;
    public float Speed;

    public string AttackType;
    public string DefenseType;
    public string FromBuildingType;
    public int Priority;

    public float mGold;

    public int BuildSpeed;

    public Unit_StatisticsInfo(int internalID, string ID, int classInternalID)
    {
        _internalID = internalID;
        _ID = ID;
        _classInternalID = classInternalID;
    }

    public int internalId { get { return _internalID; } }
    public string ID { get { return _ID; } }

    public int ClassInternalID { get { return _classInternalID; } }
    /// <summary>
    /// With ID "unit_a" this gives "unit_a_name"; the path properties below likewise append ID to a
    /// fixed folder prefix.
    /// </summary>
    public string Troop_Name_LOC_ID { get { return ID + "_name"; } }
    //Texture/Unit
    public string Troop_ICON { get { return "Texture/Unit/portrait_unit_" + ID; } }

    public string Troop_IMAGE { get { return "Texture/Unit/image_unit_" + ID; } }

    public string Puppet2DAnimPath { get { return "Prefab/Puppet2DAnimation/Troops2D/image_unit_" + ID; } }

    public string Troop_Class_NAME_LOC { get { return Troop_Class_ID + "_name"; } }
    public string Troop_Class_DES_LOC { get { return Troop_Class_ID + "_description"; } }
    //Texture/TroopClass
    public string Troop_Class_ICON_PATH { get { return "Texture/TroopClass/icon_" + Troop_Class_ID; } }
    //获取募兵花费
    public float BenefitCostFood(int count)
    {
        // The count is multiplied as a float, so 10 units at a Food cost of 50 pass 500 into the
        // calculation; the wood, ore and silver methods follow the same pattern with the same key.
        return ConfigManager.inst.DB_BenefitCalc.GetFinalData(count * (float)Food, "calc_train_army_cost_decrease");
    }
    //获取募兵花费
    public float BenefitCostWood(int count)
    {
        return ConfigManager.inst.DB_BenefitCalc.GetFinalData(count * (float)Wood, "calc_train_army_cost_decrease");
    }
    //获取募兵花费
    public float BenefitCostOre(int count)
    {
        return ConfigManager.inst.DB_BenefitCalc.GetFinalData(count * (float)Ore, "calc_train_army_cost_decrease");
    }
    //获取募兵花费
    public float BenefitCostSilver(int count)
    {
        return ConfigManager.inst.DB_BenefitCalc.GetFinalData(count * (float)Silver, "calc_train_army_cost_decrease");
    }
    //获取治疗花费
    public float Heal_Food_Benifit { get { return ConfigManager.inst.DB_BenefitCalc.GetFinalData(Heal_Food, "calc_healing_army_cost_decrease"); } }
    //获取治疗花费
    public float Heal_Wood_Benifit { get { return ConfigManager.inst.DB_BenefitCalc.GetFinalData(Heal_Wood, "calc_healing_army_cost_decrease"); } }
    //获取治疗花费
    public float Heal_Ore_Benifit { get { return ConfigManager.inst.DB_BenefitCalc.GetFinalData(Heal_Ore, "calc_healing_army_cost_decrease"); } }
    //获取治疗花费
    public float Heal_Honor_Benifit { get { return ConfigManager.inst.DB_BenefitCalc.GetFinalData(Heal_Honor, "calc_alliance_hospital_healing_cost"); } }
    //获取治疗花费
    public float Heal_Silver_Benifit { get { return ConfigManager.inst.DB_BenefitCalc.GetFinalData(Heal_Silver, "calc_healing_army_cost_decrease"); } }
    //治疗时间计算Key
    public string HEAL_TIME_CAL_LEY { get { return string.Format("calc_{0}_healing_time", Troop_Class_ID).Replace("_class", string.Empty); } }
    //训练时间用Key
    public string TRAIN_TIME_CAL_KEY { get { return string.Format("calc_{0}_training_time", Troop_Class_ID).Replace("_class", string.Empty); } }
    //获取该类士兵的训练上限
    public int GetTrainLimit()
    {
        // Traps, recognised by the fortress building type, are capped by both free trap space and
        // the trap training capacity. With a calculated capacity of 1200, 1100 traps built and a
        // training capacity of 300, free space is 100 and Min returns 100; if built traps exceed
        // capacity the result is negative.
        if (this.FromBuildingType == "fortress")
        {
            float tapMaxNum = DBManager.inst.DB_Local_Benefit.Get("prop_trap_capacity_base_value").total;
            int currTotalTrapNum = BarracksManager.Instance.GetTotalTrapNum();

            int lackTrap = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(tapMaxNum, "calc_trap_capacity") - currTotalTrapNum;
            string benefitId = "prop_trap_training_capacity_base_value";
            string calcKey = "calc_trap_training_capacity";
            float total = DBManager.inst.DB_Local_Benefit.Get(benefitId).total;
            // The cast truncates toward zero, so 299.9 becomes 299.
            int curCanTrainCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(total, calcKey);
            return UnityEngine.Mathf.Min(lackTrap, curCanTrainCount);
        }
        else
        {
            string benefitId = "prop_army_training_capacity_base_value";
            // Strips "class_" from the class id: "class_infantry" gives
            // "calc_infantry_training_capacity". The heal and train time keys reach the same shape
            // by removing "_class" after formatting.
            string calcKey = string.Format("calc_{0}_training_capacity", Troop_Class_ID.Replace("class_", string.Empty));
            float total = DBManager.inst.DB_Local_Benefit.Get(benefitId).total;
            int curCanTrainCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(total, calcKey);
            return curCanTrainCount;
        }
    }

    public int GetTapBuildCapacity()
    {
        // The total trap capacity alone, computed as in the fortress branch of GetTrainLimit but
        // without subtracting traps already built.
        float tapMaxNum = DBManager.inst.DB_Local_Benefit.Get("prop_trap_capacity_base_value").total;
        int tapTotalNum = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(tapMaxNum, "calc_trap_capacity");
        return tapTotalNum;
    }

    public int GetUnitTypeIndex()
    {
        // The enum's underlying integer value.
        return (int)GetUnitTypeByString(this.Type);
    }

    public TroopType GetUnitType()
    {
        return GetUnitTypeByString(this.Type);
    }

    static TroopType GetUnitTypeByString(string stringType)
    {
        // Matching is exact and case-sensitive; "mage" maps to class_artyclose, "siege" to
        // class_artyfar, and any other value, null included, to invalid.
        string stomachStirng = stringType;
        switch (stomachStirng)
        {
            case "infantry":
                return TroopType.class_infantry;
            case "cavalry":
                return TroopType.class_cavalry;
            case "ranged":
                return TroopType.class_ranged;
            case "mage":
                return TroopType.class_artyclose;
            case "siege":
                return TroopType.class_artyfar;
            case "trap":
                return TroopType.class_trap;
            default:
                return TroopType.invalid;
        }
    }
}
