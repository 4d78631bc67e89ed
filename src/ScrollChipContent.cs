/*
 * Builds the chip list for one bag type. It maps each consumable chip item in the bag to its chip
 * config and sorts by quality, then level, highest first. It spawns one grid cell per entry and
 * keeps one entry selected. The selection's owned/required count, combine target and description
 * fill the left panel. Any item add, change or removal rebuilds everything through Init, and the
 * selection survives because it is tracked by chip id in currentSelectInfoID. Dispose must be
 * called to drop those subscriptions. The synthesize and sell buttons act on the current
 * selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using DB;
using UI;

public class ScrollChipContent : MonoBehaviour {
    public GameObject empty;
    public UIGrid grid;
    public EquipmentScrollChipComponent template;
    public UIScrollView scrollView;
    public EquipmentScrollChipComponent leftChip;
    public EquipmentScrollComponent scroll;
    public GameObject questionMark;
    public GameObject leftInfo;

    public Icon requireIcon;
    public UILabel descriptionLabel;
    public Icon tipIcon;

    public UIButton synthesizeBtn;

    private List<EquipmentScrollChipComponent> contentList;
    private List<ConfigEquipmentScrollChipInfo> currentList;
    private EquipmentScrollChipComponent current;
    private int currentSelectInfoID;

    private BagType bagType;

    /// <summary>
    /// Passing -1 keeps the id remembered from earlier calls, so a plain refresh reselects the same
    /// chip.
    /// </summary>
    public void Init(BagType bagType, int selectInfoID = -1) {
        // Cells from the previous build are removed first, so repeated Init calls do not stack
        // duplicates.
        ClearGrid ();
        this.bagType = bagType;
        current = null;
        if (selectInfoID != -1) {
            currentSelectInfoID = selectInfoID;
        }
        List<ConsumableItemData> consumableDatas = ItemBag.Instance.GetConsumableScrollChipItems (bagType);
		currentList = new List<ConfigEquipmentScrollChipInfo> ();
        for (int i = 0; i < consumableDatas.Count; i++) {
			ConfigEquipmentScrollChipInfo chipInfo = ConfigManager.inst.GetEquipmentScrollChip (bagType).GetDataByItemID (consumableDatas [i].internalId);
			currentList.Add (chipInfo);
        }

        Sort (currentList);

        empty.SetActive (currentList.Count == 0);
        leftInfo.SetActive (currentList.Count > 0);

        contentList = new List<EquipmentScrollChipComponent> ();
        for (int i = 0; i < currentList.Count; i++) {
			GameObject go = NGUITools.AddChild (grid.gameObject, template.gameObject);
			go.SetActive (true);
			EquipmentScrollChipComponent content = go.GetComponent<EquipmentScrollChipComponent> ();
			content.OnSelectedHandler = OnSelectedHandler;
			contentList.Add (content);
			content.FeedData (new EquipmentScrollChipComponetData (currentList [i], bagType));
			// The entry whose chip id matches the remembered id becomes the selection.
			if (content.chipInfo.internalId == currentSelectInfoID) {
				current = content;
				current.Select = true;
			}
		}
		// If the remembered id is not in the new list, for example after the last chips of it were
		// used, the first entry after sorting is selected instead.
		if (current == null && contentList.Count > 0) {
			current = contentList [0];
			current.Select = true;
		}
		if (current != null) {
			FeedCurrent ();
		}

		// Layout and scroll reset run 0.01 s later, after the cells created above are in the grid.
		Utils.ExecuteInSecs (0.01f, () => {
			grid.Reposition();
			scrollView.ResetPosition();
		});

        // Removing before adding keeps exactly one subscription, even though Init runs again on
        // every item event.
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved += OnItemDataChanged;
    }

    public void Dispose() {
        DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
    }

    /// <summary>
    /// Any item event rebuilds the list, not only chip events.
    /// </summary>
    private void OnItemDataChanged(int itemID) {
        Init (bagType, currentSelectInfoID);
    }

    private void OnSelectedHandler(EquipmentScrollChipComponent selected) {
		// Clicks on the entry that is already selected are ignored, and so are clicks when nothing
		// is selected.
		if (current != null && current.chipInfo.internalId != selected.chipInfo.internalId) {
			currentSelectInfoID = selected.chipInfo.internalId;
			current.Select = false;
			current = selected;
			current.Select = true;
			FeedCurrent ();
		}
    }

    /// <summary>
    /// Fills the left panel from current. For example, owning 3 of 5 required chips gives
    /// "[FF0000]3[-]/5" in red and disables synthesize. Owning 5 shows white and enables it.
    /// </summary>
    private void FeedCurrent() {
        leftChip.FeedData(new EquipmentScrollChipComponetData(current.chipInfo, bagType));

		int needNum = current.chipInfo.combineReqValue;

		var currentHas = ItemBag.Instance.GetItemCount (current.scrollChipComponentData.ItemInfo.internalId);

		string color = needNum > currentHas ? "[FF0000]" : "[FFFFFF]";

		string data = color + currentHas + "[-]/" + needNum;

		requireIcon.FeedData (new IconData(current.scrollChipComponentData.ItemInfo.ImagePath, data));

		synthesizeBtn.isEnabled = needNum <= currentHas;

		// The id is remembered here, so the next rebuild restores this selection.
		currentSelectInfoID = current.chipInfo.internalId;
		ConfigEquipmentScrollCombine combine = ConfigManager.inst.GetEquipmentScrollChipCombine (bagType);
		// When the chip has no combine target, the description, scroll preview and tip delegates
		// keep whatever the previous selection set.
		if (combine.GetCombineTarget (currentSelectInfoID) != null) {
			// A single target shows that scroll. Any other count hides the preview and shows the
			// question mark with the chip's own description.
			bool isNormalGem = combine.GetCombineTarget (currentSelectInfoID).Count == 1;

			if (isNormalGem) {
				int scrollInfoID = combine.GetCombineTarget (currentSelectInfoID) [0];
				var scrollInfo = ConfigManager.inst.GetEquipmentScroll (bagType).GetData (scrollInfoID);

				int internalID = scrollInfo.itemID;

				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem (internalID);
				string qualityClor = EquipmentConst.QULITY_HEX_COLOR_MAP [scrollInfo.quality];
				descriptionLabel.text = ScriptLocalization.GetWithMultyContents ("forge_armory_scroll_fragments_synthesize_description", true, "[u][" + qualityClor + "]" + itemInfo.LocName + "[/u]");

				scroll.gameObject.SetActive (true);
				questionMark.SetActive (false);

				scroll.FeedData (new EquipmentScrollComponetData (scrollInfo, bagType));

				tipIcon.OnIconClickDelegate = OnIconClick;
				tipIcon.OnIconPressDelegate = OnIconPress;
				tipIcon.OnIconRelaseDelegate = OnIconRelease;
				IconData iconData = new IconData ();
				// Stores the item id of the target scroll, which the click and press handlers read
				// back.
				iconData.Data = internalID;
				tipIcon.data = iconData;
			} else {
				descriptionLabel.text = current.scrollChipComponentData.ItemInfo.LocDescription;
				scroll.gameObject.SetActive (false);
				questionMark.SetActive (true);

				tipIcon.OnIconClickDelegate = null;
				tipIcon.OnIconPressDelegate = null;
				tipIcon.OnIconRelaseDelegate = null;
			}
		}
    }

	private void OnIconClick(Icon icon) {
		IconData data = icon.data as IconData;
		if(data != null && data.Data != null) {
			// The cast unboxes, so Data must hold an int.
			int data_Id = (int)data.Data;
			Utils.ShowItemTip (data_Id, tipIcon.transform);
		}
	}

	private void OnIconPress(Icon icon) {
		IconData data = icon.data as IconData;
		if(data != null && data.Data != null) {
			int data_Id = (int)data.Data;
			Utils.DelayShowTip (data_Id, tipIcon.transform);
		}
	}

	private void OnIconRelease(Icon icon) {
		Utils.StopShowItemTip ();
	}
		
	private void ClearGrid() {
		UIUtils.CleanGrid (grid);
    }

    public void OnSynthesizeClick() {
        // Keeps a reference to the chip info before the request. An item event during the request
        // reruns Init, which can replace current before the callback runs.
        var clone = this.current.chipInfo;

        EquipmentManager.Instance.CombinScroll(this.bagType, current.chipInfo.internalId, 1, (ret, data) => {
            if (ret) {
                var hashtable = data as Hashtable;
                // The response's "item_property_id" value is parsed as an int scroll id. A
                // non-numeric value makes Parse throw.
                var scrollInfoId = System.Int32.Parse(hashtable["item_property_id"].ToString());
                var scrollInfo = ConfigManager.inst.GetEquipmentScroll(bagType).GetData(scrollInfoId);
                
                UIManager.inst.OpenPopup("Equipment/SynthesizeSuccessfullyPopup", new ScrollChipSynthesizeSuccessfullyPopup.Parameter {
                    bagType = this.bagType,
                    scrollInfo = scrollInfo,
                    scrollChipInfo = clone,
					OnViewScroll = (obj) => {
						// The View button hands the new scroll's id to the enclosing
						// EquipmentTreasuryDlg.
						GetComponentInParent<EquipmentTreasuryDlg>().ViewScroll(obj);
					}
				});
            }
        });
    }

	public void OnSellClick() {
		var itemInfo = ConfigManager.inst.DB_Items.GetItem (current.chipInfo.itemID);
		var pp = UIManager.inst.OpenPopup ("SellScrollChipPopup", new SellItemBasePopup.Parameter () { itemInfo = itemInfo, bagType = bagType }) as SellScrollChipPopup;
		// UpdateScrollChipInfo reads itemInfo and the progress count, which the popup's OnShow
		// sets.
		pp.UpdateScrollChipInfo (current.chipInfo);
	}

    /// <summary>
    /// Sorts by quality descending, then level descending. For example, (quality 3, level 1) comes
    /// before (2, 9), and (3, 5) comes before (3, 1).
    /// </summary>
    private void Sort(List<ConfigEquipmentScrollChipInfo> list) {
        list.Sort((ConfigEquipmentScrollChipInfo x, ConfigEquipmentScrollChipInfo y) => {
            if (x.quality == y.quality) {
                return y.level.CompareTo(x.level);
            }
            return y.quality.CompareTo(x.quality);
        });
    }
}
