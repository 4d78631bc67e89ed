/*
 * Shows the detail panel for one item: its gem slot, an optional suit bonus entry, its icon and
 * its benefits. Init stores the bag type and ids, rebuilds the instantiated gem and suit children,
 * draws the equipment and benefits from the inventory record, then lays the table out at the end
 * of the frame. Both child lists own their instances and destroy them on each rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentInfo : MonoBehaviour
{
    public const string SUIT_ITEM_PATH = "Prefab/UI/Common/EquipmentSuitItem";
    public const string SUIT_GEM_PATH = "Prefab/UI/Common/EquipmentGemItem";
    public EquipmentComponent equipComponent;
    public EquipmentBenefits benefitContent;
    public UITable table;
    public Transform equipmentSuitItemContainer;
    public Transform equipmentGemItemContainer;

    private int equipmentID;
    private long itemID;
    private BagType bagType;
    private List<EquipmentSuitItem> allEquipmentSuitItem = new List<EquipmentSuitItem>();
    private List<EquipmentGemItem> _allEquipmentGemItem = new List<EquipmentGemItem>();
    public void Init(BagType bagType, int equipmentID, long itemID)
    {
        // Compared before itemID is overwritten; the scroll view is reset only when a different
        // item is shown, so refreshing the same item keeps the scroll position.
        bool equipmentChanged = this.itemID != itemID;
        // bagType must be stored before UpdateEquipmentGem, which reads the field rather than an
        // argument.
        this.bagType = bagType;
        this.equipmentID = equipmentID;
        this.itemID = itemID;       
        UpdateEquipmentGem(equipmentID, itemID);
        UpdateEquipmentSuitBenefit(bagType, equipmentID);
        DrawEquipment();
        DrawBenefit();
        // Repositioning waits for the end of the frame so the children created above take part in
        // the layout.
        Utils.ExecuteAtTheEndOfFrame(() => {
            table.Reposition();
            if (equipmentChanged)
            {
                table.GetComponentInParent<UIScrollView>().ResetPosition();
            }
        });
    }

    public void Dispose()
    {
        equipComponent.Dispose();
        benefitContent.Dispose();
    }

    private void DrawEquipment()
    {
        // Expects itemID to exist in the bagType inventory; data is used without a null check.
        DB.InventoryItemData data = DB.DBManager.inst.GetInventory(bagType).GetMyItemByItemID(itemID);
        equipComponent.FeedData(new EquipmentComponentData(equipmentID, data.enhanced, bagType, data.itemId));
    }

    private void DrawBenefit()
    {
        DB.InventoryItemData data = DB.DBManager.inst.GetInventory(bagType).GetMyItemByItemID(itemID);
        // Benefits come from the equipment property row for this equipment at the item's current
        // enhance level.
        var benefit = ConfigManager.inst.GetEquipmentProperty(bagType).GetDataByEquipIDAndEnhanceLevel(equipmentID, data.enhanced).benefits;
        benefitContent.Init(benefit);
    }

    private void ClearEquipmentSuitItem()
    {
        foreach (var item in allEquipmentSuitItem)
        {
            // Detached before Destroy, which Unity defers to the end of the frame, so the old item
            // is already out of the container when the table repositions.
            item.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        allEquipmentSuitItem.Clear();
    }

    private void UpdateEquipmentSuitBenefit(BagType bagType, int equipmentId)
    {
        ClearEquipmentSuitItem();
        ConfigEquipmentMainInfo equipmentMainInfo = ConfigManager.inst.GetEquipmentMain(bagType).GetData(equipmentId);
        // Only equipment with a nonzero suitGroup gets a suit item, so this list holds at most
        // one.
        if (equipmentMainInfo != null && equipmentMainInfo.suitGroup != 0)//need to add a equipSuite object
        {
            GameObject go = GameObject.Instantiate(AssetManager.Instance.Load(SUIT_ITEM_PATH)) as GameObject;
            AssetManager.Instance.UnLoadAsset(SUIT_ITEM_PATH, null);
            go.transform.SetParent(equipmentSuitItemContainer, true);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
            EquipmentSuitItem item = go.GetComponent<EquipmentSuitItem>();
            item.SetData(bagType, equipmentMainInfo.suitGroup);
            allEquipmentSuitItem.Add(item);
        }
    }

    private void ClearEquipmentGemItem()
    {
        foreach (var item in _allEquipmentGemItem)
        {
            item.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        _allEquipmentGemItem.Clear();
    }

    private void UpdateEquipmentGem(int equipmentInternalId, long itemId)
    {
        ClearEquipmentGemItem();
        // Unlike the suit item, a gem item is always created.
        GameObject go = GameObject.Instantiate(AssetManager.Instance.Load(SUIT_GEM_PATH)) as GameObject;
        AssetManager.Instance.UnLoadAsset(SUIT_GEM_PATH, null);
        go.transform.SetParent(equipmentGemItemContainer, true);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);
        EquipmentGemItem item = go.GetComponent<EquipmentGemItem>();
        // When the player's inventory has a record for itemId the item is fed from it; otherwise
        // it is fed from the bag type and equipment id alone.
        var data = DB.DBManager.inst.GetInventory(bagType).GetByItemID(PlayerData.inst.uid, itemId);
        if (data != null)
        {
            item.SetData(data, true, null);
        }
        else
        {
            item.SetData(bagType, equipmentInternalId, null);
        }
        _allEquipmentGemItem.Add(item);
    }
}
