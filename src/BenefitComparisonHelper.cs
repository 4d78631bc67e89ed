using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells whether one side of a benefit comparison has nothing to show.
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
}
