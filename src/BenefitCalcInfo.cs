/*
 * Holds one benefit-calculation row (ids, a formula code and two string parameter arrays) and
 * static float helpers that scale a base value by two parameters.
 */
using UnityEngine;


public class BenefitCalcInfo
{
    public static char[] paramSeperateChar = new char[1] { ',' };

    public struct Formula
    {
        public const int FORMULA_1 = 1;
        public const int FORMULA_2 = 2;
        public const int FORMULA_3 = 3;
        public const int FORMULA_4 = 4;
    }

    public int internalId;
    public string ID;
    public int formula;
    public string[] param1;
    public string[] param2;

    public static float BenefitFormula1(float baseValue, float p1, float p2)
    {
        // Example: 120, 0.2, 10 gives 120 / 1.2 - 10 = 90.
        return baseValue / (1 + p1) - p2;
    }

    public static float BenefitFormula2(float baseValue, float p1, float p2)
    {
        return baseValue * (1 + p1) + p2;
    }

    public static float BenefitFormula4(float baseValue, float p1, float p2)
    {
        // Example: 100, 0.25, 0.5 gives 100 / 1.25 * 1.5 = 120.
        return ((baseValue / (1 + p1)) * (1 + p2));
    }
}
