using System.Collections.Generic;

/// <summary>
/// Constants of the dragon's looks.
/// </summary>
public static class DragonConstants
{
    /// <summary>
    /// The colour postfix of the dragon's model by tendency (DB.DragonData.Tendency as a number):
    /// the model of age A is "Prefab/Dragon/dragon/lvA/dragon_lvA_postfix".
    /// </summary>
    public static readonly Dictionary<int, string> DragonPostfixDict = new Dictionary<int, string>
    {
        { (int)DB.DragonData.Tendency.normal, "green" },
        { (int)DB.DragonData.Tendency.pure, "blue" },
        { (int)DB.DragonData.Tendency.shine, "gold" },
        { (int)DB.DragonData.Tendency.swift, "red" },
        { (int)DB.DragonData.Tendency.ferocious, "black" },
    };
}
