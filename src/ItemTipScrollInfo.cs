/*
 * Fills the scroll tooltip panel. SetData uses the Hero bag for equipment_scroll items and the
 * DragonKnight bag otherwise, loads the scroll config, and draws the equipment the scroll makes
 * along with the scroll itself. The getters read that equipment's config through scrollInfo, so
 * they need SetData first.
 */
using UnityEngine;

public class ItemTipScrollInfo : MonoBehaviour {
	private int _itemId;

	public EquipmentComponent equipComponent;
	public EquipmentScrollComponent scrollEquipment;
	public UILabel desc;
	public UITable table;
	private ConfigEquipmentScrollInfo scrollInfo;
	private BagType bagType = BagType.DragonKnight;

	public void SetData (int itemId)
	{
		_itemId = itemId;
		bagType = BagType.DragonKnight;
		var itemInfo = ConfigManager.inst.DB_Items.GetItem (_itemId);
		if (itemInfo != null) {
			if (itemInfo.Type == ItemBag.ItemType.equipment_scroll)
			{
				bagType = BagType.Hero;
			}
			desc.text = itemInfo.LocDescription;
		}
		scrollInfo = ConfigManager.inst.GetEquipmentScroll(bagType).GetDataByItemID (_itemId);

		DrawEquipment ();
		DrawScroll ();
		table.Reposition ();
	}

	public Benefits GetBenefit ()
	{
		// Benefits of the target equipment at enhance level 0.
		var info = ConfigManager.inst.GetEquipmentProperty(bagType).GetDataByEquipIDAndEnhanceLevel (scrollInfo.equipmenID, 0);
		var bens = info.benefits;

		return bens;
	}

	public bool HadGemSlots ()
	{
		var equip_info = ConfigManager.inst.GetEquipmentMain(bagType).GetData(scrollInfo.equipmenID);
		int count = 0;
        if (equip_info != null)
        {
            var condition_list = equip_info.GemSlotConditions.ConditionList;
            // Counts the leading gem slots that need no level, stopping at the first one that
            // does. For example, required levels [0,0,5] give 2 (true), and [3,0] give 0 (false).
            for (int i = 0; i < condition_list.Count; i++)
            {
                if (condition_list[i].requiredLv <= 0)
                {
                    count += 1;
                }
                else
                {
                    break;
                }
            }
        }
		return count > 0;
	}

	public ConfigEquipmentScrollInfo GetScrollInfo ()
	{
		return scrollInfo;
	}

	public int GetEquipSuitID ()
	{
		var mainInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetData(scrollInfo.equipmenID);
		if (mainInfo != null && mainInfo.suitGroup != 0)
		{
			return mainInfo.suitGroup;
		}
		return 0;
	}

	void DrawEquipment ()
	{
		var invItem = DB.DBManager.inst.GetInventory(bagType).GetMyItemByInternalID (scrollInfo.equipmenID);
        // When the player doesn't own this equipment, the enhance level and item id fall back to
        // 0.
        EquipmentComponentData dt = new EquipmentComponentData(scrollInfo.equipmenID, invItem == null ? 0 : invItem.enhanced, bagType,
            invItem == null ? 0L : invItem.itemId);
        equipComponent.FeedData(dt);
	}

	void DrawScroll ()
	{
		EquipmentScrollComponetData dt = new EquipmentScrollComponetData (scrollInfo, bagType);
		scrollEquipment.FeedData (dt);
	}
}
