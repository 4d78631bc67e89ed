/*
 * Lists the scrolls of one bag type owned in the bag, mapped to scroll configs by item id. It
 * sorts them by equipment type ascending, quality descending, minimum hero level descending, then
 * tendency ascending. The list goes to EquipmentForgeContent, which owns the selection
 * (content.current) that the buttons act on. Item add, change and remove events rebuild the list;
 * Dispose drops them and disposes the content. The forge button opens enhancement when the
 * scroll's equipment is owned, otherwise forging.
 */
using UnityEngine;
using System.Collections.Generic;

using DB;
using UI;

public class ScrollContent : MonoBehaviour {
    public EquipmentForgeContent content;
    public GameObject empty;

    private List<ConfigEquipmentScrollInfo> currentList;
    private BagType bagType;

    public void Init(BagType bagType) {
        this.bagType = bagType;
        List<ConsumableItemData> consumableScrollDatas = ItemBag.Instance.GetConsumableScrollItems (this.bagType);
		currentList = new List<ConfigEquipmentScrollInfo> ();
        for (int i = 0; i < consumableScrollDatas.Count; i++) {
			ConfigEquipmentScrollInfo itemInfo = ConfigManager.inst.GetEquipmentScroll (this.bagType).GetDataByItemID (consumableScrollDatas [i].internalId);
			currentList.Add (itemInfo);
        }

        Sort(currentList);

        empty.SetActive (currentList.Count == 0);
        content.gameObject.SetActive (currentList.Count > 0);
        // The content is initialised only when there is at least one scroll.
        if (currentList.Count > 0) {
			content.Init (this.bagType, currentList, false);
        }

        // Removing before adding keeps one subscription across repeated Init calls.
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved += OnItemDataChanged;
    }


	public void ViewScroll(int targetSelectInfoID) {
		// Reuses the list from the last Init and asks the content to select the given scroll id.
		content.Init (bagType, currentList, false, targetSelectInfoID);
	}

    private void OnItemDataChanged(int itemID) {
        // Rebuilds without a target id, so selection inside the content is left to its own Init.
        Init (bagType);
    }

    public void Dispose() {
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
        content.Dispose ();
    }

    public void OnGogoForgeClick() {
        // Looks up an owned equipment item whose internal id equals the selected scroll's
        // equipment id.
        var inventoryItem = DBManager.inst.GetInventory(bagType).GetMyItemByInternalID(this.content.current.scrollInfo.equipmenID);
        if (inventoryItem != null) {
            // The Hero bag uses the hero dialogs, and every other bag type uses the dragon knight
            // dialogs.
            UIManager.inst.OpenDlg(
                this.bagType == BagType.Hero ? "Equipment/EquipmentEnhanceDlg": "Equipment/DragonKnightEquipmentEnhanceDialog",
                new EquipmentEnhanceDlg.Parameter {
                    bagType = this.bagType,
                    selectedEquipmentItemID = inventoryItem.itemId
                },
                true,
                true,
                true
            );
        } else {
			// Without the equipment, pending uncollected equipment closes the current dialog.
			// Otherwise the forge dialog opens with this scroll preselected.
			if (EquipmentManager.Instance.HasUnCollectedEquipment (bagType)) {
				UIManager.inst.CloseDlg ();
			} else {
				UIManager.inst.OpenDlg (
					this.bagType == BagType.Hero ? "Equipment/EquipmentForgeDlg" : "Equipment/DragonKnightEquipmentForgeDialog",
					new EquipmentForgeDlg.Parameter {
						bagType = this.bagType,
						currentSelectInfoID = this.content.current.scrollInfo.internalId
					},
					true,
					true,
					true
				); 
			}
        }
    }

    public void OnSellClick() {
        var itemInfo = ConfigManager.inst.DB_Items.GetItem(this.content.current.scrollInfo.itemID);
        var pp = UIManager.inst.OpenPopup("SellScrollPopup", new SellItemBasePopup.Parameter() { bagType = this.bagType, itemInfo = itemInfo }) as SellScrollPopup;
        // UpdateScrollInfo relies on itemInfo and the progress count set by the popup's OnShow.
        pp.UpdateScrollInfo(this.content.current.scrollInfo);
    }

    /// <summary>
    /// Each comparison fetches both main configs. For example, equal type and quality with
    /// heroLevelMin 20 against 10 puts the 20 first, and a full tie falls back to tendency
    /// ascending.
    /// </summary>
    private void Sort(List<ConfigEquipmentScrollInfo> list) {
        list.Sort((ConfigEquipmentScrollInfo x, ConfigEquipmentScrollInfo y) => {
            ConfigEquipmentMainInfo xMain = ConfigManager.inst.GetEquipmentMain(this.bagType).GetData(x.equipmenID);
            ConfigEquipmentMainInfo yMain = ConfigManager.inst.GetEquipmentMain(this.bagType).GetData(y.equipmenID);

            if (xMain.type == yMain.type) {
                if (xMain.quality == yMain.quality) {
                    if (xMain.heroLevelMin == yMain.heroLevelMin) {
                        return xMain.tendency.CompareTo(yMain.tendency);
                    }
                    return yMain.heroLevelMin.CompareTo(xMain.heroLevelMin);
                }
                return yMain.quality.CompareTo(xMain.quality);
            }
            return xMain.type.CompareTo(yMain.type);
        });
    }
}
