/*
 * Input for BenefitComparisonComponent: comparison entries, whose values Init sorts and renders,
 * plus a title key passed to Utils.XLAT.
 */
using UnityEngine;
using System.Collections.Generic;

public class BenefitComparisonComponentData : IComponentData
{
    public Dictionary<string, BenefitComparisonElement> comparisonDataDic;

    public string title;

    public BenefitComparisonComponentData(Dictionary<string, BenefitComparisonElement> dict, string title)
    {
        comparisonDataDic = dict;
        this.title = title;
    }

}
