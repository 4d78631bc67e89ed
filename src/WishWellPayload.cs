/*
 * Holds wish well state in one lazily created instance: gem count, per-type gold wish counts (g_
 * fields), per-type total wish counts (t_ fields), reset time, critical multiplier and the amounts
 * from the latest wish. Decode copies these from a response hashtable, derives freeWishes and
 * raises onWishWellDataUpdated. The other methods pick values by resource type name.
 */
using System;
using System.Collections;

public class WishWellPayload
{
    public int gems;
    public int g_food;
    public int g_wood;
    public int g_ore;
    public int g_silver;
    public int g_steel;
    public int t_food;
    public int t_wood;
    public int t_ore;
    public int t_silver;
    public int t_steel;
    public int freeWishes;
    public long resetTime;
    public int critical;
    public int food;
    public int wood;
    public int ore;
    public int silver;
    public int steel;

    private static WishWellPayload m_Instance;
    public event System.Action onWishWellDataUpdated;

    /// <summary>
    /// Private, so Instance is the only way to get the object.
    /// </summary>
    private WishWellPayload()
    {

    }

    public static WishWellPayload Instance
    {
        get
        {
            if(m_Instance == null)
            {
                m_Instance = new WishWellPayload();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Drops the instance, so the next Instance call builds a new one with zeroed fields and no
    /// onWishWellDataUpdated subscribers. Listeners must subscribe again.
    /// </summary>
    public static void Dispose()
    {
        m_Instance = null;
    }

    int goldWishes
    {
        get
        {
            return g_food + g_wood + g_ore + g_silver + g_steel;
        }
    }

    int totalWishes
    {
        get
        {
            return t_food + t_wood + t_ore + t_silver + t_steel;
        }
    }

    public void Decode(object data)
    {
        var hash = data as Hashtable;

        DB.DatabaseTools.UpdateData(hash, "gem", ref gems);
        DB.DatabaseTools.UpdateData(hash, "g_food", ref g_food);
        DB.DatabaseTools.UpdateData(hash, "g_wood", ref g_wood);
        DB.DatabaseTools.UpdateData(hash, "g_ore", ref g_ore);
        DB.DatabaseTools.UpdateData(hash, "g_silver", ref g_silver);
        DB.DatabaseTools.UpdateData(hash, "g_steel", ref g_steel);
        DB.DatabaseTools.UpdateData(hash, "t_food", ref t_food);
        DB.DatabaseTools.UpdateData(hash, "t_wood", ref t_wood);
        DB.DatabaseTools.UpdateData(hash, "t_ore", ref t_ore);
        DB.DatabaseTools.UpdateData(hash, "t_silver", ref t_silver);
        DB.DatabaseTools.UpdateData(hash, "t_steel", ref t_steel);
        DB.DatabaseTools.UpdateData(hash, "reset", ref resetTime);
        DB.DatabaseTools.UpdateData(hash, "critical", ref critical);
        // The result amounts are zeroed before reading so they describe only this response,
        // whereas the counters above are not reset.
        food = 0;
        wood = 0;
        ore = 0;
        silver = 0;
        steel = 0;
        DB.DatabaseTools.UpdateData(hash, "food", ref food);
        DB.DatabaseTools.UpdateData(hash, "wood", ref wood);
        DB.DatabaseTools.UpdateData(hash, "ore", ref ore);
        DB.DatabaseTools.UpdateData(hash, "silver", ref silver);
        DB.DatabaseTools.UpdateData(hash, "steel", ref steel);
        // Free wishes are the total minus the gold wishes across all five types, so totals summing
        // to 7 and gold wishes to 4 give 3.
        freeWishes = totalWishes - goldWishes;
        if (onWishWellDataUpdated != null)
            onWishWellDataUpdated();
    }

    /// <summary>
    /// Returns the first type with a positive amount, checked in the order food, wood, ore, silver,
    /// steel. Food 0 and wood 500 gives "wood" with quantity 500. If none is positive, it returns
    /// an empty string and quantity 0.
    /// </summary>
    public string GetCategoryAndQuantity(out int quantity)
    {
        if(food > 0)
        {
            quantity = food;
            return "food";
        }
        else if(wood > 0)
        {
            quantity = wood;
            return "wood";
        }
        else if(ore > 0)
        {
            quantity = ore;
            return "ore";
        }
        else if(silver > 0)
        {
            quantity = silver;
            return "silver";
        }
        else if(steel > 0)
        {
            quantity = steel;
            return "steel";
        }

        quantity = 0;
        return string.Empty;
    }

    /// <summary>
    /// Unknown type names give 0, as in GetTotalWishes.
    /// </summary>
    public int GetGoldWishes(string type)
    {
        switch (type)
        {
            case "food":
                return g_food;
            case "wood":
                return g_wood;
            case "ore":
                return g_ore;
            case "silver":
                return g_silver;
            case "steel":
                return g_steel;
            default:
                return 0;
        }
    }

    public int GetTotalWishes(string type)
    {
        switch (type)
        {
            case "food":
                return t_food;
            case "wood":
                return t_wood;
            case "ore":
                return t_ore;
            case "silver":
                return t_silver;
            case "steel":
                return t_steel;
            default:
                return 0;
        }
    }
}
