/*
 * Static lookups for hero and dragon-knight equipment: localized names per HeroItemType, and a
 * mapping from display index to item type value. All tables are built once in the static
 * constructor. The names are fetched at that moment, so they use the language active on first use.
 * Bag types other than Hero and DragonKnight get an empty string or 0.
 */
using System.Collections.Generic;
using I2.Loc;

public static class HeroItemUtils
{
    private static readonly Dictionary<HeroItemType, string> HERO_ITEM_TYPE_NAMES;
    private static readonly Dictionary<HeroItemType, string> DK_ITEM_TYPE_NAMES;
    /// <summary>
    /// Maps display positions 0 to 6 to item type values for hero bags; for example, index 1 gives
    /// 4 and index 3 gives 1.
    /// </summary>
    private static readonly Dictionary<int, int> HERO_ORDER_MAP;
    /// <summary>
    /// The dragon-knight order uses the same positions with a different mapping; for example, index
    /// 2 gives 6.
    /// </summary>
    private static readonly Dictionary<int, int> DK_ORDER_MAP;

    static HeroItemUtils()
    {
        HERO_ORDER_MAP = new Dictionary<int, int>()
    {
        {0, 0},
        {1, 4},
        {2, 3},
        {3, 1},
        {4, 2},
        {5, 5},
        {6, 6}
    };

        DK_ORDER_MAP = new Dictionary<int, int>()
    {
        {0, 0},
        {1, 4},
        {2, 6},
        {3, 3},
        {4, 1},
        {5, 2},
        {6, 5}
    };

        HERO_ITEM_TYPE_NAMES = new Dictionary<HeroItemType, string>();

        // Only these six types get names; looking up any other HeroItemType throws
        // KeyNotFoundException.
        HERO_ITEM_TYPE_NAMES[HeroItemType.ARMOR] = ScriptLocalization.Get("equipment_armor_title", true);
        HERO_ITEM_TYPE_NAMES[HeroItemType.GREAVES] = ScriptLocalization.Get("equipment_greaves_title", true);
        HERO_ITEM_TYPE_NAMES[HeroItemType.HELMET] = ScriptLocalization.Get("equipment_helmet_title", true);
        HERO_ITEM_TYPE_NAMES[HeroItemType.WEAPON] = ScriptLocalization.Get("equipment_weapon_title", true);
        HERO_ITEM_TYPE_NAMES[HeroItemType.NECKLACE] = ScriptLocalization.Get("equipment_amulet_title", true);
        HERO_ITEM_TYPE_NAMES[HeroItemType.RING] = ScriptLocalization.Get("equipment_ring_title", true);

        DK_ITEM_TYPE_NAMES = new Dictionary<HeroItemType, string>();

        DK_ITEM_TYPE_NAMES[HeroItemType.ARMOR] = ScriptLocalization.Get("dragon_knight_armor_subtitle", true);
        DK_ITEM_TYPE_NAMES[HeroItemType.GREAVES] = ScriptLocalization.Get("dragon_knight_legwear_subtitle", true);
        DK_ITEM_TYPE_NAMES[HeroItemType.HELMET] = ScriptLocalization.Get("dragon_knight_helmet_subtitle", true);
        DK_ITEM_TYPE_NAMES[HeroItemType.WEAPON] = ScriptLocalization.Get("dragon_knight_main_weapon_subtitle", true);
        DK_ITEM_TYPE_NAMES[HeroItemType.NECKLACE] = ScriptLocalization.Get("dragon_knight_accessory_subtitle", true);
        DK_ITEM_TYPE_NAMES[HeroItemType.RING] = ScriptLocalization.Get("dragon_knight_second_weapon_subtitle", true);
    }

    /// <summary>
    /// Picks the hero or dragon-knight name table by bag type; any other bag type returns an empty
    /// string.
    /// </summary>
    public static string GetItemTypeName(HeroItemType type, BagType bagType)
    {
        if (bagType == BagType.Hero)
        {
            return HERO_ITEM_TYPE_NAMES[type];
        }
        else if (bagType == BagType.DragonKnight)
        {
            return DK_ITEM_TYPE_NAMES[type];
        }

        return string.Empty;
    }

    /// <summary>
    /// For Hero and DragonKnight bags, an index outside 0 to 6 throws KeyNotFoundException; other
    /// bag types return 0 without a lookup.
    /// </summary>
    public static int GetItemTypeByIndex(int index, BagType bagType)
    {
        if (bagType == BagType.Hero)
        {
            return HERO_ORDER_MAP[index];
        }
        else if (bagType == BagType.DragonKnight)
        {
            return DK_ORDER_MAP[index];
        }
        return 0;
    }
}
