/// <summary>
/// The player's properties by id ("prop_food_generation_percent"): the ids the code names, as
/// prefixes to which VALUE ("_base_value") or PERCENT ("_percent") is added, and the value a base
/// number takes with the player's benefits.
/// </summary>
public static class Property
{
    public const string VALUE = "_base_value";
    public const string PERCENT = "_percent";

    public const string FOOD_GENERATION = "prop_food_generation";
    public const string WOOD_GENERATION = "prop_wood_generation";
    public const string ORE_GENERATION = "prop_ore_generation";
    public const string SILVER_GENERATION = "prop_silver_generation";
    public const string CONSTRUCTION_TIME = "prop_build_time";
    public const string RESEARCH_TIME = "prop_research_time";
    public const string SPEEDUP_TIME = "prop_speedup_time";
    public const string XP_BONUS = "prop_hero_xp";

    public const string HERO_ATTACK = "prop_hero_attack";
    public const string HERO_DEFENSE = "prop_hero_defense";
    public const string HERO_HEALTH = "prop_hero_health";

    public const string INFANTRY_ATTACK = "prop_infantry_attack";
    public const string INFANTRY_DEFENSE = "prop_infantry_defense";
    public const string INFANTRY_HEALTH = "prop_infantry_health";
    public const string INFANTRY_LOAD = "prop_infantry_load";
    public const string INFANTRY_UPKEEP = "prop_infantry_upkeep";

    public const string CAVALRY_ATTACK = "prop_cavalry_attack";
    public const string CAVALRY_DEFENSE = "prop_cavalry_defense";
    public const string CAVALRY_HEALTH = "prop_cavalry_health";
    public const string CAVALRY_LOAD = "prop_cavalry_load";
    public const string CAVALRY_UPKEEP = "prop_cavalry_upkeep";

    public const string RANGED_ATTACK = "prop_ranged_attack";
    public const string RANGED_DEFENSE = "prop_ranged_defense";
    public const string RANGED_HEALTH = "prop_ranged_health";
    public const string RANGED_LOAD = "prop_ranged_load";
    public const string RANGED_UPKEEP = "prop_ranged_upkeep";

    public const string ARTYCLOSE_ATTACK = "prop_artyclose_attack";
    public const string ARTYCLOSE_DEFENSE = "prop_artyclose_defense";
    public const string ARTYCLOSE_HEALTH = "prop_artyclose_health";
    public const string ARTYCLOSE_LOAD = "prop_artyclose_load";
    public const string ARTYCLOSE_UPKEEP = "prop_artyclose_upkeep";

    public const string ARTYFAR_ATTACK = "prop_artyfar_attack";
    public const string ARTYFAR_DEFENSE = "prop_artyfar_defense";
    public const string ARTYFAR_HEALTH = "prop_artyfar_health";
    public const string ARTYFAR_LOAD = "prop_artyfar_load";
    public const string ARTYFAR_UPKEEP = "prop_artyfar_upkeep";

    /// <summary>
    /// The player's benefit to the property (every source together).
    /// </summary>
    public static float EffectiveBonus(string propertyId, long heroId, Effect.ConditionType condition)
    {
        return DB.DBManager.inst.DB_Local_Benefit.Get(propertyId).total;
    }

    /// <summary>
    /// The base number with the player's benefits. For a property id: plus the benefit, or
    /// times one plus it for a percent property. For a prefix: plus its VALUE benefit, then
    /// times one plus its PERCENT benefit.
    /// </summary>
    public static double EffectiveValue(double baseValue, string property, long heroId, Effect.ConditionType condition)
    {
        if (string.IsNullOrEmpty(property))
            return baseValue;
        PropertyDefinition definition = ConfigManager.inst.DB_Properties[property];
        if (definition != null)
        {
            float bonus = EffectiveBonus(property, heroId, condition);
            return definition.Format == PropertyDefinition.FormatType.Percent ? baseValue * (1 + bonus) : baseValue + bonus;
        }
        double value = baseValue + EffectiveBonus(property + VALUE, heroId, condition);
        return value * (1 + EffectiveBonus(property + PERCENT, heroId, condition));
    }
}
