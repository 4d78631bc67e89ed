/*
 * Drives the enhance dialog for one equipment item. UpdateUI reads the item from the inventory of
 * the chosen bag type and fills the piece, its current and next benefits, and the cost list.
 * ShowCosts computes the steel and material costs of the next level and sets the lacking flag that
 * OnEnhanceBtnClick checks before sending the request. While shown, the dialog listens for
 * inventory and item changes and rebuilds on them. The enhance callback also rebuilds, which
 * re-enables the button unless the item is now at its top level.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// Enhances one piece of the player's equipment a level at a time: the piece as it is, its
/// benefits now and at the next level, and what the next level costs (the property row of that
/// level: steel, after the crafting-steel benefit, and its materials, as a forge counts them).
/// The enhance request goes only when the costs are held; at the top level only the benefits
/// show.
/// </summary>
public class EquipmentEnhanceDlg : UI.Dialog
{
    public class Parameter : UI.Dialog.DialogParameter
    {
        public BagType bagType;
        public long selectedEquipmentItemID;
    }

    public EquipmentComponent equipComponent;
    public EquipmentBenefits currentBenefits;
    public EquipmentBenefits nextBenefits;
    public UIGrid costGrid;
    public Icon costTemplate;
    public GameObject nextLevelRoot;
    public GameObject maxLevelRoot;
    public UIButton enhanceBtn;

    private BagType bagType;
    private long itemID;
    /// <summary>
    /// Set by ShowCosts; it matters only when a next level exists, since the button is disabled
    /// otherwise.
    /// </summary>
    private bool lacking;
    private readonly List<GameObject> costItems = new List<GameObject>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        // Without a parameter, the dialog reopens on the previous bag type and item.
        if (parameter != null)
        {
            bagType = parameter.bagType;
            itemID = parameter.selectedEquipmentItemID;
        }
        UpdateUI();
        // Removing before adding keeps a handler from being attached twice when OnShow runs again
        // without OnHide.
        DBManager.inst.GetInventory(bagType).onDataChanged -= OnInventoryChanged;
        DBManager.inst.GetInventory(bagType).onDataChanged += OnInventoryChanged;
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Unsubscribes from the same bag type's inventory that OnShow subscribed to, since bagType
        // changes only in OnShow.
        DBManager.inst.GetInventory(bagType).onDataChanged -= OnInventoryChanged;
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        equipComponent.Dispose();
        currentBenefits.Dispose();
        nextBenefits.Dispose();
        ClearCosts();
        base.OnHide(orgParam);
    }

    private void OnInventoryChanged(long uid, long changedItemId)
    {
        // Only changes to this player's copy of the shown item trigger a rebuild.
        if (uid == PlayerData.inst.uid && changedItemId == itemID)
            UpdateUI();
    }

    private void OnItemDataChanged(int internalId)
    {
        // Any item change can alter the material counts, so the whole dialog is rebuilt.
        UpdateUI();
    }

    private void UpdateUI()
    {
        InventoryItemData item = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(itemID);
        // If the item is gone, the dialog keeps its last content.
        if (item == null)
            return;
        ConfigEquipmentProperty properties = ConfigManager.inst.GetEquipmentProperty(bagType);
        equipComponent.FeedData(new EquipmentComponentData(item.internalId, item.enhanced, bagType, item.itemId));
        ConfigEquipmentPropertyInfo current = properties.GetDataByEquipIDAndEnhanceLevel(item.internalId, item.enhanced);
        currentBenefits.Init(current == null ? null : current.benefits);

        ConfigEquipmentPropertyInfo next = properties.GetDataByEquipIDAndEnhanceLevel(item.internalId, item.enhanced + 1);
        // The top level is reached when no config row exists for the next level or the equipment
        // manager reports the item maxed.
        bool maxed = next == null || EquipmentManager.Instance.IsEnhancedToMax(bagType, itemID);
        NGUITools.SetActive(nextLevelRoot, !maxed);
        NGUITools.SetActive(maxLevelRoot, maxed);
        ClearCosts();
        if (maxed)
        {
            nextBenefits.Init(null);
            enhanceBtn.isEnabled = false;
            return;
        }
        nextBenefits.Init(next.benefits);
        ShowCosts(next);
        enhanceBtn.isEnabled = true;
    }

    /// <summary>
    /// Lists the steel and materials of the next level, each with what the player holds, and
    /// notes whether any is short.
    /// </summary>
    private void ShowCosts(ConfigEquipmentPropertyInfo next)
    {
        Hashtable requireHT = new Hashtable();
        Hashtable resourceHash = new Hashtable();
        // Rounded up: a final steel value of 812.3 is shown and required as 813.
        int steel = Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData(next.steelValue, "calc_crafting_steel_cost"));
        resourceHash[ItemBag.ItemType.steel] = steel;
        AddCost("Texture/BuildingConstruction/steel_icon", Utils.XLAT("id_uppercase_steel"), steel.ToString());

        bool materialShort = false;
        if (next.Materials != null)
        {
            List<Materials.MaterialElement> materials = next.Materials.GetMaterials();
            for (int i = 0; i < materials.Count; i++)
            {
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(materials[i].internalID);
                int need = (int)materials[i].amount;
                int have = ItemBag.Instance.GetItemCount(materials[i].internalID);
                // A shortage counts even when the item config is missing and no row is shown for
                // that material.
                materialShort |= have < need;
                if (itemInfo != null)
                    AddCost(itemInfo.ImagePath, itemInfo.LocName, (have < need ? "[FF0000]" + have + "[-]" : have.ToString()) + "/" + need);
            }
        }
        requireHT["resources"] = resourceHash;
        // Steel is checked through CalculateLackResources and materials through the counts above;
        // either shortage blocks the request.
        lacking = materialShort || ItemBag.CalculateLackResources(requireHT).Count > 0;
        costGrid.repositionNow = true;
        costGrid.Reposition();
    }

    private void AddCost(string imagePath, string name, string count)
    {
        GameObject go = NGUITools.AddChild(costGrid.gameObject, costTemplate.gameObject);
        go.SetActive(true);
        go.GetComponent<Icon>().FeedData(new IconData(imagePath, new string[] { name, count }));
        costItems.Add(go);
    }

    private void ClearCosts()
    {
        if (costTemplate != null)
            costTemplate.gameObject.SetActive(false);
        for (int i = 0; i < costItems.Count; i++)
        {
            // Detaching first matters because Unity defers Destroy to the end of the frame, while
            // the grid may be repositioned in the same frame.
            costItems[i].transform.parent = null;
            Destroy(costItems[i]);
        }
        costItems.Clear();
    }

    public void OnEnhanceBtnClick()
    {
        if (lacking)
        {
            // The toast stays for 2 seconds and no request is sent.
            UIManager.inst.toast.Show(ScriptLocalization.Get("id_uppercase_not_enough_resources", true), null, 2f, true);
            return;
        }
        // The button stays disabled until the reply, so repeated taps send one request; UpdateUI
        // turns it back on.
        enhanceBtn.isEnabled = false;
        EquipmentManager.Instance.Enhance(bagType, itemID, (ret, data) =>
        {
            // A dialog destroyed before the reply compares equal to null under Unity's overloaded
            // operator, so the refresh is skipped.
            if (this != null)
                UpdateUI();
        });
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.CloseDlg();
    }
}
