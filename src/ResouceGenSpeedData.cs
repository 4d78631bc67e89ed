/*
 * Computes a resource building's production per second and per hour, its storage cap and its
 * current stock. Config tables, benefit tables, alliance bonuses and the building's own boost
 * entries all feed in. SetData picks the resource kind from the building type and caches base
 * speed, base storage, boosts and last collection time, and Refresh re-reads them. Every getter
 * recomputes from current config on each read. Hourly values multiply per-second rates by 3600 and
 * round.
 */
using System;
using UnityEngine;
using DB;

public class ResouceGenSpeedData
{
    [HideInInspector]
    private CityManager.BuildingItem mBuildingItem;
    /// <summary>
    /// Overwritten by each read of GenerateSpeed.
    /// </summary>
    private double generateSpeed;//每秒钟产量率
    private double baseGenSpeed;//每秒钟基础产量
    /// <summary>
    /// Overwritten by each read of StorageMaxValue.
    /// </summary>
    private double storageMaxValue; //小时的资源最大值
    private double baseStorage;//基础资源最大值

    //相关加成
    private double gen_boost;   //gen_boost生产速率加成
    /// <summary>
    /// Both boosts are fractions from the building's own entries. They are reset to 0 on each
    /// UpdateData, so an absent entry means no boost.
    /// </summary>
    private double store_boost; //store_boost资源上限加成
    /// <summary>
    /// Selects which BenefitInfo fields GetenefitValue adds up. fortress reads none of them and
    /// uses only the alliance bonus.
    /// </summary>
    private enum BenefitValueType
    {
        vip,
        telent,
        research,
        equip,
        fortress,
        legend
    }

    //数据
    public enum ResType
    {
        Food,
        Wood,
        Ore,
        Silver
    }
    /// <summary>
    /// An unknown building type leaves this at its default, Food, so food keys are used.
    /// </summary>
    private ResType type;
    private double curRes;//当前资源
    private static float ONE_HOUR = 3600;
    /// <summary>
    /// Not reset in UpdateData, so it keeps its previous value when no update_time entry exists.
    /// </summary>
    private double lastcollectiontime;//上次收获时间

    public void SetData(CityManager.BuildingItem mBuildingItem)
    {
        this.mBuildingItem = mBuildingItem;
        switch (mBuildingItem.mType)
        {
            case "farm":
                type = ResType.Food;
                break;
            case "lumber_mill":
                type = ResType.Wood;
                break;
            case "mine":
                type = ResType.Ore;
                break;
            case "house":
                type = ResType.Silver;
                break;
        }
        UpdateData();
    }

    public void Refresh()
    {
        UpdateData();
    }

    void UpdateData()
    {
        // Without SetData all cached values stay 0.
        if (mBuildingItem == null)
            return;

        BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData(mBuildingItem.mType, mBuildingItem.mLevel);
        // A GenerateInHour of 3600 gives a base speed of 1 per second.
        baseGenSpeed = buildingInfo.GenerateInHour / ONE_HOUR;
        baseStorage = buildingInfo.Storage;
        //相关加成
        gen_boost = 0;
        store_boost = 0;
        // Double.Parse throws on text that is not a number. A repeated entry type overwrites the
        // earlier value.
        foreach (InBuildingData temp in mBuildingItem.inBuildingData)
        {
           if ("gen_boost" == temp.type)
            {
                 gen_boost = Double.Parse(temp.value);
            }
            if("store_boost" == temp.type)
            {
                store_boost = Double.Parse(temp.value);
            }
            if("update_time" == temp.type)
            {
                lastcollectiontime = Double.Parse(temp.value);
            }
        }
    }

    public double BaseSpeed
    {
        get
        {
            return baseGenSpeed;
        }
    }

    public double BaseSpeedInHour
    {
        get
        {
            double value = baseGenSpeed * ONE_HOUR;
            // Math.Round rounds halves to even by default, so 2.5 becomes 2.
            return Math.Round(value);
        }
    }

    public double GenerateSpeedInHour
    {
        get
        {
            double value = GenerateSpeed * ONE_HOUR;
            return Math.Round(value);
        }
    }

    public double GenerateSpeed
    {
        get
        {
            float percentage = 0;
            float baseValue = 0;
            percentage = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage(GetKey()) + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
            baseValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue(GetKey());
            //生产速度 = Base*(1+增益+Buff)
            //生产增加 = 生产速度+固定值
            generateSpeed = (baseGenSpeed * (1.0f + percentage) * (1 + gen_boost)) + baseValue;
            return generateSpeed;
        }
    }

    public double TotalBenefitSpeedInHour
    {
        get
        {
            // Everything above base: in the example above, 0.9/s becomes 3240/h.
            double value = (GenerateSpeed - baseGenSpeed);
            return Math.Round(value * ResouceGenSpeedData.ONE_HOUR);
        }
    }

    public double EquipmentBenefitInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.equip) * ResouceGenSpeedData.ONE_HOUR);
        }
    }

    public double LegendBenefitInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.legend) * ResouceGenSpeedData.ONE_HOUR);
        }
    }

    public double FortressBenefittInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.fortress) * ResouceGenSpeedData.ONE_HOUR);
        }
    }

    public double ItemGenerateSpeedInHour
    {
        get
        {
            float percentage = 0;
            float baseValue = 0;
            percentage = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage(GetKey());
            baseValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue(GetKey());
            // Only the boost's share counts, and the percentage here excludes the alliance bonus.
            // With base 1, percentage 0.2 and gen_boost 0.5: 0.6/s, or 2160/h.
            double result  = (baseGenSpeed * (1.0f + percentage) * gen_boost);
            return Math.Round(result * ResouceGenSpeedData.ONE_HOUR);
        }
    }

    /// <summary>
    /// Entries in param1 add percentages that are applied to the base speed. Entries in param2 add
    /// flat per-second amounts. The result is base × p1 + p2, so base 1, p1 0.1 and p2 0.05 give
    /// 0.15/s, or 540/h. A missing calc entry gives 0.
    /// </summary>
    private double GetenefitValue(BenefitValueType type)
    {
        BenefitCalcInfo benefitCalcInfo = ConfigManager.inst.DB_BenefitCalc.GetData(GetKey());
        if (benefitCalcInfo == null)
            return 0;

        double result = 0;
        float percentage1 = 0;
        float percentage2 = 0;
        BenefitInfo benfitInfo = null;
        if (benefitCalcInfo.param1 != null)
        {
            for (int i = 0, len = benefitCalcInfo.param1.Length; i < len; ++i)
            {
                if (!string.IsNullOrEmpty(benefitCalcInfo.param1[i]))
                {
                    benfitInfo = DBManager.inst.DB_Local_Benefit.Get(benefitCalcInfo.param1[i]);
                    switch (type)
                    {
                        case BenefitValueType.vip:
                            percentage1 += benfitInfo.vip.value;
                            break;
                        case BenefitValueType.telent:
                            percentage1 += benfitInfo.hero.value;
                            break;
                        case BenefitValueType.research:
                            percentage1 += benfitInfo.research.value;
                            break;
                        case BenefitValueType.equip:
                            percentage1 += benfitInfo.equipment.value;
                            percentage1 += benfitInfo.equipmentSuit.value;
                            percentage1 += benfitInfo.equipmentSuitEnhance.value;
                            percentage1 += benfitInfo.gem.value;
								    //dragon knight
							percentage1 += benfitInfo.dkEquipment.value;
							percentage1 += benfitInfo.dkEquipmentSuit.value;
							percentage1 += benfitInfo.dkEquipmentSuitEnhance.value;
							percentage1 += benfitInfo.dkGem.value;
                            break;
                        case BenefitValueType.legend:
                            percentage1 += benfitInfo.legend.value;
                            percentage1 += benfitInfo.legendSuit.value;
                            break;
                    }
                }
            }

            // The alliance bonus for fortress is added only when param1 exists.
            if (type == BenefitValueType.fortress)
            {
                percentage1 += AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_generation_percent");
            }
        }


        if (benefitCalcInfo.param2 != null)
        {
            for (int i = 0, len = benefitCalcInfo.param2.Length; i < len; ++i)
            {
                if (!string.IsNullOrEmpty(benefitCalcInfo.param2[i]))
                {
                    benfitInfo = DBManager.inst.DB_Local_Benefit.Get(benefitCalcInfo.param2[i]);
                    switch (type)
                    {
                        case BenefitValueType.vip:
                            percentage2 += benfitInfo.vip.value;
                            break;
                        case BenefitValueType.telent:
                            percentage2 += benfitInfo.hero.value;
                            break;
                        case BenefitValueType.research:
                            percentage2 += benfitInfo.research.value;
                            break;
                        case BenefitValueType.equip:
                            percentage2 += benfitInfo.equipment.value;
                            percentage2 += benfitInfo.equipmentSuit.value;
                            percentage2 += benfitInfo.equipmentSuitEnhance.value;
                            percentage2 += benfitInfo.gem.value;
								    //dragon knight
							percentage2 += benfitInfo.dkEquipment.value;
							percentage2 += benfitInfo.dkEquipmentSuit.value;
							percentage2 += benfitInfo.dkEquipmentSuitEnhance.value;
							percentage2 += benfitInfo.dkGem.value;
                            break;
                        case BenefitValueType.legend:
                            percentage2 += benfitInfo.legend.value;
                            percentage2 += benfitInfo.legendSuit.value;
                            break;
                    }
                }
            }
        }

        result = baseGenSpeed * percentage1 + percentage2;
        return result;
    }

    /// <summary>
    /// Seconds until storage is full, or 0 once it is full. With a cap of 1000, a stock of 400 and
    /// a speed of 2/s the result is 300. A speed of 0 with room left gives infinity under
    /// floating-point division.
    /// </summary>
    public float GetFullLeftTime()
    {
        double leftCount = CurrentCount;
        double totalCount = StorageMaxValue;
        if (leftCount >= totalCount)
            return 0;
        return (float)((totalCount - leftCount) / GenerateSpeed);
    }
    public double CurrentCount
    {
        get
        {
            // Elapsed time is multiplied by the current speed, so past rate changes are ignored,
            // and the result is capped at storage. 500 × 1.9 = 950 with a cap of 800 gives 800.
            double timing = NetServerTime.inst.UpdateTime - lastcollectiontime;
            curRes = timing * GenerateSpeed;
            double maxStorageValue = StorageMaxValue;
            if (curRes > maxStorageValue)
                curRes = maxStorageValue;
            return curRes;
        }
    }

    /// <summary>
    /// Benefit calc key for this resource kind. It feeds every generation lookup.
    /// </summary>
    private string GetKey()
    {
        string key = string.Empty;
        switch (type)
        {
            case ResType.Food:
                key = "calc_food_generation";
                break;
            case ResType.Wood:
                key = "calc_wood_generation";
                break;
            case ResType.Ore:
                key = "calc_ore_generation";
                break;
            case ResType.Silver:
                key = "calc_silver_generation";
                break;
        }
        return key;
    }

    public double StorageMaxValue
    {
        get
        {
            float percentage = 0;
            float baseValue = 0;
            switch (type)
            {
                case ResType.Food:
                    percentage = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_food_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    baseValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_food_storage");
                    break;
                case ResType.Wood:
                    percentage = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_wood_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    baseValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_wood_storage");
                    break;
                case ResType.Ore:
                    percentage = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_ore_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    baseValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_ore_storage");
                    break;
                case ResType.Silver:
                    percentage = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage("calc_silver_storage") + AllianceBuildUtils.GetMyAllianceBenefit("prop_resource_storage_percent");
                    baseValue = ConfigManager.inst.DB_BenefitCalc.GetBenefitValue("calc_silver_storage");
                    
                    break;
            }
            // With base 10000, percentage 0.1, store_boost 0.2 and a flat value of 500: 10000 ×
            // 1.1 × 1.2 + 500 = 13700.
            storageMaxValue = baseStorage * (1.0f + percentage) * (1 + store_boost) + baseValue;
            return storageMaxValue;
        }
    }

    /// <summary>
    /// The VIP share of production, from the vip fields of the benefit entries.
    /// </summary>
    public double VipGenerateSpeedInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.vip) * ResouceGenSpeedData.ONE_HOUR);
        }
    }

    public double ResearchGenerateSpeedInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.research) * ResouceGenSpeedData.ONE_HOUR);
        }
    }

    public double TelentGenerateSpeedInHour
    {
        get
        {
            return Math.Round(GetenefitValue(BenefitValueType.telent) * ResouceGenSpeedData.ONE_HOUR);
        }
    }
}
