/// <summary>
/// What building a building of a type at a level asks for: the items, the buildings at their
/// levels, and the resources its config row names.
/// </summary>
public class BuildDlg
{
    /// <summary>
    /// A timer bar of the build queue as the construction dialog takes it.
    /// </summary>
    public class TrainTimerBar
    {
    }

    /// <summary>
    /// True when the player holds every item, building level and resource that building the
    /// type at the level asks for (as the construction dialog counts them); false when the
    /// level does not exist.
    /// </summary>
    public static bool IsRequirementsOk(string type, int level)
    {
        BuildingInfo info = ConfigManager.inst.DB_Building.GetData(type, level);
        if (info == null)
            return false;
        if (!IsRequirementOk(info.Requirement_ID_1, info.Requirement_Value_1)
            || !IsRequirementOk(info.Requirement_ID_2, info.Requirement_Value_2)
            || !IsRequirementOk(info.Requirement_ID_3, info.Requirement_Value_3)
            || !IsRequirementOk(info.Requirement_ID_4, info.Requirement_Value_4)
            || !IsRequirementOk(info.Requirement_ID_5, info.Requirement_Value_5))
            return false;
        DB.CityData city = PlayerData.inst.playerCityData;
        if (city == null)
            return false;
        return city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD) >= info.BenefitFood
            && city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD) >= info.BenefitWood
            && city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER) >= info.BenefitSilver
            && city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE) >= info.BenefitOre;
    }

    /// <summary>
    /// A requirement names a shop entry or an item (held in that number), or a building (of
    /// which the city has one at that level).
    /// </summary>
    private static bool IsRequirementOk(string idStr, int reqValue)
    {
        int id;
        if (reqValue <= 0 || !int.TryParse(idStr, out id))
            return true;
        ShopStaticInfo shop = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(id);
        if (shop != null)
            return ItemBag.Instance.GetItemCount(shop.Item_InternalId) >= reqValue;
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(id);
        if (item != null)
            return ItemBag.Instance.GetItemCount(item.internalId) >= reqValue;
        BuildingInfo building = ConfigManager.inst.DB_Building.GetData(id);
        if (building == null)
            return true;
        return CityManager.inst.GetHighestBuildingLevelFor(building.Type) >= reqValue;
    }
}
