/*
 * Builds one equipment-suit entry in two parts. The first lists every piece of the suit, coloured
 * by whether it is equipped. The second makes one row for each benefit of each suit tier, and each
 * row is given the pieces required and the pieces equipped. Equipped items come from the hero or
 * the dragon knight, depending on bagType, and are resolved through that bag's inventory and the
 * equipment config. Rows are clones of hidden templates placed into NGUI grid and table
 * containers, which are repositioned once filled. SetData adds clones without removing any already
 * in the containers.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class EquipmentSuitItem : MonoBehaviour
{
    [SerializeField]
    private UITable _contentContainer;
    [SerializeField]
    private UILabel _labelEquipmentSuitName;
    [SerializeField]
    private UIGrid _equipmentNameContainer;
    [SerializeField]
    private UILabel _labelEquipmentNameTemplate;
    [SerializeField]
    private EquipmentSuitBenefitItem _equipmentSuitBenefitItemTemplate;
    /// <summary>
    /// Colour for names of suit pieces that are equipped; _EquipmentOffColor is used for the rest.
    /// </summary>
    [SerializeField]
    private Color _EquipmentOnColor;
    [SerializeField]
    private Color _EquipmentOffColor;

    public void SetData(BagType bagType, int equipmentSuitGroupId)
    {
        // Hiding both templates keeps them out of the layout; each clone is activated separately.
        this._equipmentSuitBenefitItemTemplate.gameObject.SetActive(false);
        this._labelEquipmentNameTemplate.gameObject.SetActive(false);
        var equipmentSuitInfo = ConfigManager.inst.DB_EquipmentSuitGroup.GetData(equipmentSuitGroupId);
        // An unknown group id logs an error and returns before any row is created.
        if(equipmentSuitInfo == null)
        {
            D.error(string.Format("cannot find equipment suit group info: {0}", equipmentSuitGroupId));
            return;
        }
        var allEquipmentName = ConfigManager.inst.GetEquipmentMain(bagType).GetAllInEquipmentSuit(equipmentSuitGroupId);
        //equipment name
        foreach (var tempEquipmentInfo in allEquipmentName)
        {
            // IsEquipmentEquiped fetches the equipped list again for each piece, so the work grows
            // with suit size times equipped count.
            var isEquiped = this.IsEquipmentEquiped(bagType, tempEquipmentInfo.internalId);
            UILabel label = this.CreateEquipmentNameLabel();
            label.text = tempEquipmentInfo.LocName;
            label.color = isEquiped ? this._EquipmentOnColor : this._EquipmentOffColor;
        }
        this._equipmentNameContainer.repositionNow = true;
        this._equipmentNameContainer.Reposition();
        // The count is computed once and shared by every benefit row, which compares it with each
        // tier's numberRequired.
        int currentAmount = this.GetCurrentEquipmentCount(bagType, equipmentSuitGroupId);
        this._labelEquipmentSuitName.text = equipmentSuitInfo.LocalName;
        var allBenefitForThisSuit = ConfigManager.inst.DB_EquipmentSuitMain.GetEquipmentSuitEffectMap(equipmentSuitGroupId);
        // Each tier carries a numberRequired and a benefit set, and every pair in the set gets its
        // own row. A tier with two benefits therefore makes two rows with the same requirement.
        foreach (var benefitInfo in allBenefitForThisSuit)
        {
            var allPair = benefitInfo.benefits.GetBenefitsPairs();
            foreach (var tempPair in allPair)
            {
                EquipmentSuitBenefitItem item = this.CreateEquipmentSuitBenefitItem();
                item.SetData(tempPair, benefitInfo.numberRequired, currentAmount);
            }
        }
        // The outer table is laid out last, after the name grid and all benefit rows exist.
        this._contentContainer.repositionNow = true;
        this._contentContainer.Reposition();
    }

    protected EquipmentSuitBenefitItem CreateEquipmentSuitBenefitItem()
    {
        // Clones the benefit template under the content table and resets its local transform, so
        // the table controls placement.
        var go = GameObject.Instantiate(this._equipmentSuitBenefitItemTemplate.gameObject) as GameObject;
        go.transform.SetParent(this._contentContainer.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);
        var item = go.GetComponent<EquipmentSuitBenefitItem>();
        return item;
    }

    protected UILabel CreateEquipmentNameLabel()
    {
        // Clones the name label template into the name grid in the same way.
        var go = GameObject.Instantiate(this._labelEquipmentNameTemplate.gameObject) as GameObject;
        go.transform.SetParent(this._equipmentNameContainer.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);
        var item = go.GetComponent<UILabel>();
        return item;
    }

    /// <summary>
    /// Returns the equipped item ids from the hero for BagType.Hero, and from the dragon knight for
    /// any other bag type. Returns an empty list when no dragon knight data exists.
    /// </summary>
    protected List<int> GetAllInventoryEquiped(BagType bagType)
    {
        List<int> allEquipedBagId = new List<int>();
        if (bagType == BagType.Hero)
        {
            allEquipedBagId = PlayerData.inst.heroData.equipments.GetAllEquipments();
        }
        else
        {
            if (PlayerData.inst.dragonKnightData != null)
            {
                allEquipedBagId = PlayerData.inst.dragonKnightData.equipments.GetAllEquipments();
            }                
        }
        return allEquipedBagId;
    }

    /// <summary>
    /// Counts equipped items whose config suitGroup equals the group id. For example, six equipped
    /// items with four in group 12 give 4. Ids missing from the inventory are skipped silently;
    /// items missing from the config log an error and are not counted.
    /// </summary>
    protected int GetCurrentEquipmentCount(BagType bagType, int equipmentSuitGroupId)
    {
        int currentAmount = 0;
        var allEquipedBagId = this.GetAllInventoryEquiped(bagType);
        foreach (int tempBagId in allEquipedBagId)
        {
            InventoryItemData inventoryItemData = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(tempBagId) as InventoryItemData;
            if (inventoryItemData != null)
            {
                ConfigEquipmentMainInfo equipmentInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetData(inventoryItemData.internalId) as ConfigEquipmentMainInfo;
                if (equipmentInfo != null)
                {
                    if (equipmentInfo.suitGroup == equipmentSuitGroupId)
                    {
                        ++currentAmount;
                    }
                }
                else
                {
                    D.error(string.Format("can not find equipment info : {0}", inventoryItemData.internalId));
                }
            }
        }
        return currentAmount;
    }

    /// <summary>
    /// Returns true on the first equipped item whose config internalId matches equipmentId. Ids not
    /// found in the inventory are skipped, and an empty equipped list gives false.
    /// </summary>
    protected bool IsEquipmentEquiped(BagType bagType, int equipmentId)
    {
        var allEquipedBagId = this.GetAllInventoryEquiped(bagType);
        foreach (var tempBagId in allEquipedBagId)
        {
            InventoryItemData inventoryItemData = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(tempBagId) as InventoryItemData;
            if (inventoryItemData != null)
            {
                if (inventoryItemData.internalId == equipmentId)
                    return true;
            }
        }
        return false;
    }
}
