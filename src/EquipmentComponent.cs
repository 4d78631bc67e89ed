/*
 * Renders one equipment entry. The data object resolves config records for an equipment ID and bag
 * type when it is constructed. Init uses them to show the name with an enhance suffix, a level
 * requirement that turns red when the owner's level is too low, the equipped and freeze markers
 * from the inventory, and the icon and quality background textures. Dispose releases both
 * textures, and Select toggles the highlight object.
 */
using I2.Loc;
using UnityEngine;

public class EquipmentComponent : ComponentRenderBase
{
    public UITexture icon;
    public UITexture background;
    public UILabel equipmentScrollName;
    public UILabel levelRequireLabel;

    public GameObject selected;

    public EquipmentComponentData componentData;

    public GameObject isEquiped;

    public UILabel isFreeze;

    public override void Init()
    {
        componentData = (data as EquipmentComponentData);
        // Enhance level 3 appends "+3"; level 0 adds nothing.
        equipmentScrollName.text = componentData.itemInfo.LocName + ((componentData.enhanceLevel > 0) ? ("+" + componentData.enhanceLevel) : string.Empty);
        Utils.SetItemNormalName(equipmentScrollName, componentData.itemInfo.Quality);
        string colorString = string.Empty;
        string requireLevel = string.Empty;
        // For bag types other than Hero and DragonKnight both strings stay empty, so the
        // requirement label ends up empty.
        if (componentData.bagType == BagType.Hero)
        {
            // "[FF0000]" is an NGUI color tag that reds the text after it. For example,
            // heroLevelMin 20 at hero level 15 shows red, and level 20 shows it uncolored.
            colorString = componentData.equipmentInfo.heroLevelMin <= PlayerData.inst.heroData.level ? string.Empty : "[FF0000]";
            requireLevel = Utils.XLAT("forge_equip_requirement");
        }
        else if (componentData.bagType == BagType.DragonKnight)
        {
            // A missing dragon knight record counts as meeting the requirement, so no red tag is
            // added.
            colorString = PlayerData.inst.dragonKnightData == null || componentData.equipmentInfo.heroLevelMin <= PlayerData.inst.dragonKnightData.Level ? string.Empty : "[FF0000]";
            requireLevel = Utils.XLAT("dragon_knight_equip_level_requirement");
        }
        // requireLevel is a localized format string whose {0} receives heroLevelMin.
        levelRequireLabel.text = colorString + string.Format(requireLevel, componentData.equipmentInfo.heroLevelMin);

        DB.InventoryItemData inventoryInfo = DB.DBManager.inst.GetInventory(componentData.bagType).GetMyItemByItemID(componentData.itemId);
        // The equipped and freeze markers change only when the item is found in this bag's
        // inventory; otherwise they keep their current state.
        if (inventoryInfo != null)
        {
            if (isEquiped != null)
            {
                isEquiped.SetActive(inventoryInfo.isEquipped);
            }
            if(isFreeze != null)
            {
                isFreeze.text = inventoryInfo.FreezeHint;
                isFreeze.gameObject.SetActive(inventoryInfo.IsFreeze);
            }
        }

        // This runs after SetItemNormalName, so whatever it sets on the same label is applied
        // last.
        EquipmentManager.Instance.ConfigQualityLabelWithColor(equipmentScrollName, componentData.equipmentInfo.quality);
        BuilderFactory.Instance.Build(icon, componentData.itemInfo.ImagePath);
        BuilderFactory.Instance.Build(background, componentData.equipmentInfo.QualityImagePath);
    }

    public override void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
    }

    /// <summary>
    /// The property is write-only, and it does nothing when no highlight object is assigned.
    /// </summary>
    public bool Select
    {
        set
        {
            if (selected != null)
            {
                selected.SetActive(value);
            }
        }
    }
}

public class EquipmentComponentData : IComponentData
{
    public ConfigEquipmentMainInfo equipmentInfo;
    public ItemStaticInfo itemInfo;
    public int enhanceLevel;
    public ConfigEquipmentPropertyInfo equipmentPropertyInfo;
    public BagType bagType;
    public long itemId;

    /// <summary>
    /// itemInfo is looked up through equipmentInfo.itemID, so the main record must be loaded first.
    /// The property record is keyed by both equipmentID and enhanceLevel.
    /// </summary>
    public EquipmentComponentData(int equipmentID, int enhanceLevel, BagType type, long itemId = 0)
    {
        bagType = type;
        equipmentInfo = ConfigManager.inst.GetEquipmentMain(type).GetData(equipmentID);
        itemInfo = ConfigManager.inst.DB_Items.GetItem(equipmentInfo.itemID);
        this.itemId = itemId;
        this.enhanceLevel = enhanceLevel;
        equipmentPropertyInfo =  ConfigManager.inst.GetEquipmentProperty(type).GetDataByEquipIDAndEnhanceLevel(equipmentID, enhanceLevel);
    }
}
