/*
 * Shows one equipment slot of the local player's hero or dragon knight, picked by the serialized
 * m_EquipmentType and m_BagType. The slot asks the hero or dragon knight equipment for the item id
 * in this slot, then looks that id up in the bag's inventory. With an item, the icon and quality
 * textures are built; without one, the empty state shows, and a dot marks that the bag holds
 * equipment of this type. Hero data and hero bag updates for the local uid redraw the slot,
 * pressing shows an item tip, and clicking opens the equipment dialog for the bag.
 */
using UnityEngine;
using DB;

public class PlayerProfileEquipmentSlot : MonoBehaviour {



    [SerializeField]
    private GameObject m_Dot;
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
    private BagType m_BagType;
    [SerializeField]
    private Transform m_Border;

    /// <summary>
    /// Start does the first draw; OnEnable redraws only once Start has run, so the first enable,
    /// which comes before Start, does not draw, but later re-enables do.
    /// </summary>
    bool m_Start = false;
    private DB.InventoryItemData m_InventoryItemData;


    void OnEnable()
    {
        if (m_Start)
        {
            UpdateCategory();
            UpdateSlot();
        }
        AddEventHandler();
    }

    void OnDisable()
    {
        RemoveEventHandler();
    }

    void Start()
    {
        m_Start = true;
        UpdateCategory();
        UpdateSlot();
    }

    void UpdateCategory()
    {
        string path = ConfigEquipmentMainInfo.GetCategoryPath(m_EquipmentType, m_BagType);
        SetItemCategory(path);
        SetUnequipped(true);
    }

    void SetUnequipped(bool active)
    {
        if (m_Unequipped != null)
        {
            m_Unequipped.SetActive(active);
        }
    }

    /// <summary>
    /// 根据装备的类型获取对应slot的装备id
    /// </summary>
    /// <returns>The item equip identifier.</returns>
    private int GetItemEquipId(){
        // Returns 0 for any other bag type, or when dragon knight data is absent.
        if (m_BagType == BagType.DragonKnight)
        {
            if (PlayerData.inst.dragonKnightData != null)
            {
                return PlayerData.inst.dragonKnightData.equipments.GetSlotEquipID((int)m_EquipmentType);
            }
        }
        else if (m_BagType == BagType.Hero)
        {
            return PlayerData.inst.heroData.equipments.GetSlotEquipID((int)m_EquipmentType);
        }
        return 0;
    }

    void UpdateSlot()
    {
		int id = GetItemEquipId();
        InventoryItemData item = DBManager.inst.GetInventory(m_BagType).GetMyItemByItemID(id);
        if (item != null)
        {
            BuilderFactory.Instance.HandyBuild(m_ItemIcon, item.equipment.ImagePath);
            BuilderFactory.Instance.HandyBuild(m_ItemQuality, item.equipment.QualityImagePath);
            m_Equipped.SetActive(true);
            m_Unequipped.SetActive(false);
            m_Dot.SetActive(false);
        }
        else
        {
			// contain drives the dot: an empty slot whose bag holds equipment of this type shows
			// it.
			bool contain = DBManager.inst.GetInventory(m_BagType).HasMyEquipmentByType((int)m_EquipmentType);
            m_Equipped.SetActive(false);
            m_Unequipped.SetActive(true);
            m_Dot.SetActive(contain);
        }
    }

    void SetItemCategory(string path)
    {
        if (m_ItemCategory != null)
        {
            BuilderFactory.Instance.HandyBuild(m_ItemCategory, path);
        }
    }

    public void OnPressHandler()
    {
        int id = GetItemEquipId();
        InventoryItemData item = DBManager.inst.GetInventory(m_BagType).GetMyItemByItemID(id);
        if (item != null)
        {
            Utils.DelayShowTip(item.equipment.itemID, m_Border, item.itemId, item.uid, 0);
        }
    }

    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    private void OnHeroDataUpdated(long uid)
    {
        // Only updates for the local player redraw, since the slot reads the local player's
        // equipment.
        if (uid == PlayerData.inst.uid)
        {
            UpdateCategory();
            UpdateSlot();
        }
    }

    void OnHeroInventoryDataUpdated(long uid , long itemId)
    {
        OnHeroDataUpdated(uid);
    }

    void AddEventHandler()
    {
        // Listens to the hero bag even when m_BagType is DragonKnight.
        DBManager.inst.DB_hero.onDataUpdated += OnHeroDataUpdated;
        DBManager.inst.GetInventory(BagType.Hero).onDataUpdated += OnHeroInventoryDataUpdated;
    }

    void RemoveEventHandler()
    {
        // Unsubscribing is skipped when GameEngine is not available.
        if (GameEngine.IsAvailable)
        {
            DBManager.inst.DB_hero.onDataUpdated -= OnHeroDataUpdated;
            DBManager.inst.GetInventory(BagType.Hero).onDataUpdated -= OnHeroInventoryDataUpdated;
        }
    }

    public void OnClicked()
    {
        PlayerEquipmentDialog.Parameter parameter = new PlayerEquipmentDialog.Parameter();
        parameter.equipmentType = m_EquipmentType;
        parameter.bagType = m_BagType;
        // The hero bag opens the player equipment dialog; any other bag opens the dragon knight
        // one.
        if (m_BagType == BagType.Hero)
            UIManager.inst.OpenDlg("PlayerProfile/PlayerEquipmentDlg", parameter, true, true, true);
        else
            UIManager.inst.OpenDlg("PlayerProfile/DragonKnightEquipmentDialog", parameter, true, true, true);
    }


}
