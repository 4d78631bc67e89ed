
/// <summary>
/// ConfigManager: the equipment tables: the gem and suit tables, and the equipment, scroll and chip tables, one of each for the hero's bag and one for the dragon knight's. Each table is built from its file on first use (see ConfigManager.cs).
/// </summary>
public partial class ConfigManager
{
    public ConfigEquipmentGem DB_EquipmentGem
    {
        get { return GetTable<ConfigEquipmentGem>("equipment_gem.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigEquipmentGemHandbook DB_EquipmentGemHandbook
    {
        get { return GetTable<ConfigEquipmentGemHandbook>("equipment_gem_handbook.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigEquipmentGemHandbookSort DB_EquipmentGemHandbookSort
    {
        get { return GetTable<ConfigEquipmentGemHandbookSort>("equipment_gem_handbook_sort.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigEquipmentSuitEnhance DB_EquipmentSuitEnhance
    {
        get { return GetTable<ConfigEquipmentSuitEnhance>("equipment_suit_enhance.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigEquipmentSuitGroup DB_EquipmentSuitGroup
    {
        get { return GetTable<ConfigEquipmentSuitGroup>("equipment_suit_group.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigEquipmentSuitMain DB_EquipmentSuitMain
    {
        get { return GetTable<ConfigEquipmentSuitMain>("equipment_suit_main.json", (table, res) => table.BuildDB(res)); }
    }

    public ConfigEquipmentMain GetEquipmentMain(BagType bagType)
    {
        return GetBagTable<ConfigEquipmentMain>(bagType, "equipment_main.json", (table, res) => table.BuildDB(res));
    }

    public ConfigEquipmentProperty GetEquipmentProperty(BagType bagType)
    {
        return GetBagTable<ConfigEquipmentProperty>(bagType, "equipment_property.json", (table, res) => table.BuildDB(res));
    }

    public ConfigEquipmentScroll GetEquipmentScroll(BagType bagType)
    {
        return GetBagTable<ConfigEquipmentScroll>(bagType, "equipment_scroll.json", (table, res) => table.BuildDB(res));
    }

    public ConfigEquipmentScrollChip GetEquipmentScrollChip(BagType bagType)
    {
        return GetBagTable<ConfigEquipmentScrollChip>(bagType, "equipment_scroll_chip.json", (table, res) => table.BuildDB(res));
    }

    public ConfigEquipmentScrollCombine GetEquipmentScrollChipCombine(BagType bagType)
    {
        return GetBagTable<ConfigEquipmentScrollCombine>(bagType, "equipment_scroll_combine.json", (table, res) => table.BuildDB(res));
    }

    /// <summary>
    /// The dragon knight's table is read from "dragon_knight_" + fileName, the hero's from fileName, which
    /// BagType.None reads too (the trading hall looks up any good's item there, equipment or not).
    /// </summary>
    private T GetBagTable<T>(BagType bagType, string fileName, System.Action<T, object> build) where T : new()
    {
        if (bagType == BagType.DragonKnight)
        {
            return GetTable<T>("dragon_knight_" + fileName, build);
        }
        return GetTable<T>(fileName, build);
    }
}
