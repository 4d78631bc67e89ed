/*
 * Shows one dragon knight equipment slot. SetData takes from the equipped list the first item
 * whose equipment type equals the slot's serialized m_EquipmentType. It then toggles the equipped
 * and unequipped objects, loads the icon, quality and category textures, and caches the ids used
 * by the press tooltip. When no item matches, the slot's objects and textures are left as they
 * were.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragonKnightEquipmentSlot : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Equipped;

	[SerializeField]
	private GameObject m_Unequipped;

	[SerializeField]
	private UITexture m_ItemIcon;

	[SerializeField]
	private UITexture m_ItemQuality;

	[SerializeField]
	private UITexture m_ItemCategory;

	[SerializeField]
	private HeroItemType m_EquipmentType;

	[SerializeField]
	private Transform m_Border;

	private DB.DragonKnightData m_DKData;

	private int _itemId;

	private long _equipmentId;

	private long _userId;

	private DB.InventoryItemData _inventoryItem;

	public void SetData(DB.DragonKnightData dkData, List<DB.InventoryItemData> equippedItemList)
	{
		m_DKData = dkData;
		_inventoryItem = GetEquippedItemByType(equippedItemList, (int)m_EquipmentType);
		if (_inventoryItem != null)
		{
			bool isEquipped = _inventoryItem.isEquipped;
			_itemId = _inventoryItem.equipment.itemID;
			_equipmentId = _inventoryItem.itemId;
			_userId = m_DKData.UserId;
			m_Equipped.SetActive(isEquipped);
			m_Unequipped.SetActive(!isEquipped);
			BuilderFactory.Instance.HandyBuild(m_ItemIcon, _inventoryItem.equipment.ImagePath);
			BuilderFactory.Instance.HandyBuild(m_ItemQuality, _inventoryItem.equipment.QualityImagePath);
			BuilderFactory.Instance.HandyBuild(m_ItemCategory, ConfigEquipmentMainInfo.GetCategoryPath(m_EquipmentType, BagType.DragonKnight));
		}
	}

	private static DB.InventoryItemData GetEquippedItemByType(List<DB.InventoryItemData> inventoryItemDataList, int type)
	{
		for (int i = 0; i < inventoryItemDataList.Count; i++)
		{
			DB.InventoryItemData inventoryItemData = inventoryItemDataList[i];
			// The first match wins. The list must not be null.
			if (inventoryItemData.equipment.type == type)
			{
				return inventoryItemData;
			}
		}
		return null;
	}

	public void OnItemClick()
	{
		// Reads the item found by SetData, so SetData must have found one before a click arrives.
		Utils.ShowItemTip(_inventoryItem.equipment.itemID, m_Border, _inventoryItem.itemId, _inventoryItem.uid, _inventoryItem.enhanced);
	}

	public void OnItemPress()
	{
		// Press uses the ids cached by SetData; release stops the delayed tip.
		Utils.DelayShowTip(_itemId, m_Border, _equipmentId, _userId);
	}

	public void OnItemRelese()
	{
		Utils.StopShowItemTip();
	}
}
