/*
 * Shows one equipment slot on a profile. SetData looks up the item that the given user has
 * equipped in the hero bag for this slot's type. It draws the type icon and, when an item exists,
 * the item icon and quality frame, switching between the equipped and empty views. Press, release
 * and click show or hide an item tip anchored at m_Border.
 */
using UnityEngine;
using DB;

public class PlayerProfileDetailEquipmentSlot : MonoBehaviour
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

    private UserData m_UserData;
    private InventoryItemData m_ItemData;

	public void SetData(UserData userData)
	{
		m_UserData = userData;
		m_ItemData = DBManager.inst.GetInventory(BagType.Hero).GetEquippedItemByType(m_UserData.uid, (int)m_EquipmentType);
		UpdateCategory();
		UpdateSlot();
	}

    public void OnPressHandler()
    {
        // A tip needs an equipment with a positive item id. Press shows a delayed tip that release
        // cancels, while a click shows the tip at once.
        if (m_ItemData != null && m_ItemData.equipment.itemID > 0)
        {
            Utils.DelayShowTip(m_ItemData.equipment.itemID, m_Border, m_ItemData.itemId, m_ItemData.uid, 0);
        }
    }

    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    public void OnClicked()
    {
        if (m_ItemData != null && m_ItemData.equipment.itemID > 0)
        {
            Utils.ShowItemTip(m_ItemData.equipment.itemID, m_Border, m_ItemData.itemId, m_ItemData.uid, 0);
        }
    }

    private void UpdateCategory()
    {
        // The category icon path ends in the slot type's numeric value.
        var path = "Texture/Equipment/icon_equipment_" + (int)m_EquipmentType;
        BuilderFactory.Instance.HandyBuild(m_ItemCategory, path);
    }

    private void UpdateSlot()
    {
        if (m_ItemData != null)
        {
            BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ItemData.equipment.ImagePath);
            BuilderFactory.Instance.HandyBuild(m_ItemQuality, m_ItemData.equipment.QualityImagePath);

            m_Equipped.SetActive(true);
            m_Unequipped.SetActive(false);
        }
        else
        {
            m_Equipped.SetActive(false);
            m_Unequipped.SetActive(true);
        }
    }
}
