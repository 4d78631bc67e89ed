/*
 * Fills the equipment part of an item tip. SetData stores the item id, an optional equipment
 * instance id, owner id and enhance level, then picks the bag that later config and inventory
 * lookups use. It also writes the description and feeds the equipment widget. Each later query
 * repeats the config lookup against the bag chosen by the last SetData, so SetData has to run
 * first. The owned inventory entry is fetched anew on every access to Inventory.
 */
using DB;
using UI;
using UnityEngine;

public class ItemTipEquipInfo : MonoBehaviour
{
    private int _itemId;
    public EquipmentComponent equipComponent;
    private long _equipmentId;
    public UILabel desc;
    private long _userId;
    /// <summary>
    /// Enhance level passed by the caller; zero means none was given.
    /// </summary>
    private int _enhanced;

    /// <summary>
    /// Starts as DragonKnight and is switched to Hero only when the item config says equipment. It
    /// is reset to DragonKnight on each SetData call.
    /// </summary>
    private BagType bagType = BagType.DragonKnight;


    public void SetData(int itemId,long equipmentId=0,long userId=0,int enhanced = 0)
    {
        _itemId = itemId;
        _equipmentId = equipmentId;
        _userId = userId;
        _enhanced = enhanced;
        bagType = BagType.DragonKnight;
        ItemStaticInfo itemConfig = ConfigManager.inst.DB_Items.GetItem(_itemId);
        if (itemConfig != null)
        {
            if (itemConfig.Type == ItemBag.ItemType.equipment)
            {
                bagType = BagType.Hero;
            }
            // The description is written only when the item config exists, so an unknown id keeps
            // the previous text.
            desc.text = itemConfig.LocDescription;
        }
        DrawEquipment();
    }
    /// <summary>
    /// 套装的ID
    /// </summary>
    public int GetEquipSuitID()
    {
        // A missing config entry and a suit group of 0 both return 0.
        ConfigEquipmentMainInfo info = ConfigManager.inst.GetEquipmentMain(bagType).GetDataByItemInternalId(_itemId);
        if (info!=null && info.suitGroup != 0)
        {
            return info.suitGroup;
        }
        return 0;
    }
    public bool HadGemSlots()
    {
        ConfigEquipmentMainInfo equipInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetDataByItemInternalId(_itemId);
        int maxSlot = 0;
        int level = 0;
        // Here a positive _enhanced overrides the stored level: stored 3 with _enhanced 5 gives 5.
        // GetBenefit gives the stored entry precedence instead.
        if (Inventory !=null)
        {
            level = Inventory.enhanced;
        }
        if (_enhanced>0)
        {
            level = _enhanced;
        }
        if (equipInfo != null)
        {
            // Conditions are counted from the start until the first unmet one. Required levels 0,
            // 5, 10 at level 6 give 2. Only whether the count is above zero matters.
            for (int i = 0; i < equipInfo.GemSlotConditions.ConditionList.Count; i++)
            {
                if (equipInfo.GemSlotConditions.ConditionList[i].requiredLv <= level)
                    maxSlot++;
                else
                    break;
            }
        }
        return maxSlot > 0;
    }
    void DrawEquipment()
    {
        ConfigEquipmentMainInfo equipInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetDataByItemInternalId(_itemId);
        // Without an owned entry the widget shows the passed enhance level with inventory item id
        // 0. Otherwise it uses the entry's own level and id.
        if (Inventory == null)
        {
            equipComponent.FeedData(new EquipmentComponentData(equipInfo.internalId,_enhanced,bagType,0));
        }
        else
        {
            equipComponent.FeedData(new EquipmentComponentData(equipInfo.internalId,Inventory.enhanced,bagType,Inventory.itemId));
        }
    }

    private InventoryItemData Inventory
    {
        get
        {
            long userId = _userId;
            // A user id of 0 means the host player.
            if (userId==0)
            {
                userId = PlayerData.inst.hostPlayer.uid;
            }
            return DBManager.inst.GetInventory(bagType).GetByItemID(userId,_equipmentId);
        }
    }

    public Benefits GetBenefit()
    {
        ConfigEquipmentMainInfo equipInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetDataByItemInternalId(_itemId);
        int enhanced = 0;
        // Precedence is the owned entry's level, then a positive _enhanced, else 0. Each use of
        // Inventory is a separate database lookup.
        if (Inventory != null)
        {
            enhanced = Inventory.enhanced;
        }else if (_enhanced > 0)
        {
            enhanced = _enhanced;
        }
        // Benefits are read from the property table keyed by the config's internal id and that
        // enhance level.
        Benefits benefit = ConfigManager.inst.GetEquipmentProperty(bagType).GetDataByEquipIDAndEnhanceLevel(equipInfo.internalId, enhanced).benefits;
        return benefit;
    }

    public ConfigEquipmentMainInfo GetEquipmentInfo()
    {
        ConfigEquipmentMainInfo equipInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetDataByItemInternalId(_itemId);
        return equipInfo;
    }

    public InventoryItemData GetInventoryItemData()
    {
        ConfigEquipmentMainInfo equipInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetDataByItemInternalId(_itemId);
        return Inventory;
    }
}
