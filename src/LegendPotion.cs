/*
 * Item ids of the three hero XP potions, collected in ITEMS from small to large.
 */
using UnityEngine;

public static class LegendPotion
{
    public const string SMALL_POTION_ID = "item_hero_exp_small";
    public const string MEDIUM_POTION_ID = "item_hero_exp_medium";
    public const string LARGE_POTION_ID = "item_hero_exp_large";

    public static string[] ITEMS = { SMALL_POTION_ID, MEDIUM_POTION_ID, LARGE_POTION_ID };
}
