using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the player's side of a benefit comparison with a scouted player, one source at a time
/// (research, hero equipment, lord talents, buildings), and tells whether a side is empty. The
/// elements are keyed by property id and carry the player's value as value1.
/// </summary>
public static class BenefitComparisonHelper
{
    public static bool IsSelfBenefitEmpty(List<BenefitComparisonElement> elements)
    {
        return elements.TrueForAll(e => Mathf.Abs(e.value1) <= float.Epsilon);
    }

    public static bool IsOtherBenefitEmpty(List<BenefitComparisonElement> elements)
    {
        return elements.TrueForAll(e => Mathf.Abs(e.value2) <= float.Epsilon);
    }

    public static Dictionary<string, BenefitComparisonElement> SetupResearchBenefits(string category)
    {
        return Setup(category, info => info.research.value);
    }

    /// <summary>
    /// The hero's gear: the equipment, its suits and enhancements, and its gems.
    /// </summary>
    public static Dictionary<string, BenefitComparisonElement> SetupEquipmentBenefits(string category)
    {
        return Setup(category, info => info.equipment.value + info.equipmentSuit.value + info.equipmentSuitEnhance.value + info.gem.value);
    }

    public static Dictionary<string, BenefitComparisonElement> SetupTalentBenefits(string category)
    {
        return Setup(category, info => info.hero.value);
    }

    public static Dictionary<string, BenefitComparisonElement> SetupBuildingBenefits(string category)
    {
        return Setup(category, info => info.building.value);
    }

    /// <summary>
    /// An element for every property of the category that the source gives the player.
    /// </summary>
    private static Dictionary<string, BenefitComparisonElement> Setup(string category, Func<DB.BenefitInfo, float> sourceValue)
    {
        Dictionary<string, BenefitComparisonElement> elements = new Dictionary<string, BenefitComparisonElement>();
        foreach (PropertyDefinition property in ConfigManager.inst.DB_Properties.Values)
        {
            if (property.Category != category)
            {
                continue;
            }
            DB.BenefitInfo info = DB.DBManager.inst.DB_Local_Benefit.Get(property.ID);
            if (info == null)
            {
                continue;
            }
            float value = sourceValue(info);
            if (Mathf.Abs(value) > float.Epsilon)
            {
                elements[property.ID] = new BenefitComparisonElement(property.ID, value, 0f);
            }
        }
        return elements;
    }
}
