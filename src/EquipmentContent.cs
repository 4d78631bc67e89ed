/*
 * Builds a scrollable grid of the equipment in one bag, keeps one entry selected, and drives the
 * detail panel and the equip, remove and replace buttons from that selection. Init is the single
 * rebuild path. It clears the grid, collects the item ids that are not in sale, sorts them, spawns
 * one render per id and restores the previous selection by item id. Each button handler works out
 * the benefit changes first, then asks EquipmentManager to act, and on success calls Init again
 * and may show a tip. Inventory change events also lead to Init, and Dispose removes those
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using static Benefits;
using DB;
using UI;
using UnityEngine;

public class EquipmentContent : MonoBehaviour
{
	public GameObject template;

	public UIGrid grid;

	public UIScrollView scrollView;

	public EquipmentInfo info;

	public GameObject empty;

	public GameObject btns;

	public UIButton equipBtn;

	public UIButton removeBtn;

	public UIButton replaceBtn;

	/// <summary>
	/// Item id of the selected entry. It survives rebuilds, so a refresh reselects the same item
	/// while it is still listed.
	/// </summary>
	private long currentSelectItemID;

	/// <summary>
	/// Render that is currently highlighted. It stays null only while the list is empty, and the
	/// button handlers and ConfigBtns read it without a null check.
	/// </summary>
	private EquipmentRender current;

	private List<EquipmentRender> contentList;

	private List<long> infos;

	private BagType bagType;

	/// <summary>
	/// Passing -1 (the default) keeps the previous currentSelectItemID; any other value replaces it
	/// before the list is built.
	/// </summary>
	public void Init(BagType bagType, int currentSelectEquipmentID = -1)
	{
		current = null;
		this.bagType = bagType;
		ClearGrid();
		if (currentSelectEquipmentID != -1)
		{
			currentSelectItemID = currentSelectEquipmentID;
		}
		infos = new List<long>();
		List<InventoryItemData> myItemList = DBManager.inst.GetInventory(bagType).GetMyItemList();
		for (int i = 0; i < myItemList.Count; i++)
		{
			// Items flagged InSale are left out of the list altogether.
			if (!myItemList[i].InSale)
			{
				infos.Add(myItemList[i].itemId);
			}
		}
		Sort(infos);
		contentList = new List<EquipmentRender>();
		for (int j = 0; j < infos.Count; j++)
		{
			GameObject gameObject = NGUITools.AddChild(grid.gameObject, template);
			gameObject.SetActive(true);
			EquipmentRender component = gameObject.GetComponent<EquipmentRender>();
			component.OnSelectedHandler = OnSelectedHandler;
			contentList.Add(component);
			InventoryItemData myItemByItemID = DBManager.inst.GetInventory(this.bagType).GetMyItemByItemID(infos[j]);
			component.FeedData((IComponentData)new EquipmentComponentData(myItemByItemID.internalId, myItemByItemID.enhanced, this.bagType, myItemByItemID.itemId));
			// If the remembered id is no longer present, current stays null here and the first
			// entry after sorting is picked below.
			if (myItemByItemID.itemId == currentSelectItemID)
			{
				current = component;
				current.Select = true;
			}
		}
		if (contentList.Count > 0)
		{
			if (current == null)
			{
				current = contentList[0];
				current.Select = true;
				currentSelectItemID = current.componentData.itemId;
			}
			info.gameObject.SetActive(true);
			info.Init(current.componentData.bagType, current.componentData.equipmentInfo.internalId, current.componentData.itemId);
			btns.SetActive(true);
		}
		else
		{
			info.gameObject.SetActive(false);
			btns.SetActive(false);
		}
		grid.repositionNow = true;
		empty.SetActive(contentList.Count == 0);
		if (current != null)
		{
			ConfigBtns();
		}
		// Clearing before adding keeps exactly one delegate per button, since Init runs again
		// after every refresh and action.
		removeBtn.onClick.Clear();
		removeBtn.onClick.Add(new EventDelegate(OnRemoveBtnClick));
		equipBtn.onClick.Clear();
		equipBtn.onClick.Add(new EventDelegate(OnEquipBtnClick));
		replaceBtn.onClick.Clear();
		replaceBtn.onClick.Add(new EventDelegate(OnReplaceBtnClick));
		// Unsubscribing first leaves a single subscription per event, however often Init runs.
		DBManager.inst.GetInventory(bagType).onDataRemoved -= OnInventoryChanged;
		DBManager.inst.GetInventory(bagType).onDataRemoved += OnInventoryChanged;
		DBManager.inst.GetInventory(bagType).onDataChanged -= OnInventoryChanged;
		DBManager.inst.GetInventory(bagType).onDataChanged += OnInventoryChanged;
	}

	/// <summary>
	/// Any removal or change in the bag, whatever ids it carries, rebuilds the whole list with the
	/// stored bagType and keeps the remembered selection.
	/// </summary>
	private void OnInventoryChanged(long uid, long itemId)
	{
		Init(bagType);
	}

	/// <summary>
	/// Unsubscribes from the bag stored by the last Init call, so it should follow at least one
	/// Init.
	/// </summary>
	public void Dispose()
	{
		DBManager.inst.GetInventory(bagType).onDataRemoved -= OnInventoryChanged;
		DBManager.inst.GetInventory(bagType).onDataChanged -= OnInventoryChanged;
		info.Dispose();
	}

	public void OnDecomposeBtnClick()
	{
		// Hands the popup the config, bag and item id of the selected entry.
		UIManager.inst.OpenPopup("Equipment/EquipmentDecomposePopup", new EquipmentDecomposePopup.Parameter
		{
			bagType = bagType,
			equipmentMainInfo = current.componentData.equipmentInfo,
			itemID = current.componentData.itemId
		});
	}

	public void OnRemoveBtnClick()
	{
		List<BenefitValuePair> allAddedBenifit;
		List<BenefitValuePair> allRemovedBenefit;
		ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance;
		ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance;
		InventoryItemData myItemByItemID = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(current.componentData.itemId);
		// The benefit delta is computed before the request, while the item is still equipped; the
		// item goes in the taken-off position, with null for the one put on.
		Utils.GetEquipmentBenefitChangedInfo(bagType, null, myItemByItemID, out allRemovedBenefit, out allAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);
		EquipmentManager.Instance.UnEquip(bagType, myItemByItemID.itemId, delegate(bool arg1, object arg2)
		{
			// On failure nothing is refreshed. On success the list rebuilds, and a tip appears
			// only if some benefit or suit bonus actually changed.
			if (arg1)
			{
				Init(bagType);
				if (allAddedBenifit.Count > 0 || allRemovedBenefit.Count > 0 || addEquipmentSuitEnhance != null || delEquipmentSuitEnhance != null)
				{
					UIManager.inst.ShowEquipmentSuitBenefitChangeTip(allAddedBenifit, allRemovedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
				}
			}
		});
	}

	public void OnEquipBtnClick()
	{
		List<BenefitValuePair> allAddedBenifit;
		List<BenefitValuePair> allRemovedBenefit;
		ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance;
		ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance;
		InventoryItemData myItemByItemID = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(current.componentData.itemId);
		// Mirrors removal: the item goes in the put-on position and null in the taken-off one.
		Utils.GetEquipmentBenefitChangedInfo(bagType, myItemByItemID, null, out allRemovedBenefit, out allAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);
		EquipmentManager.Instance.Equip(bagType, myItemByItemID.itemId, delegate(bool arg1, object arg2)
		{
			if (arg1)
			{
				Init(bagType);
				if (allAddedBenifit.Count > 0 || allRemovedBenefit.Count > 0 || addEquipmentSuitEnhance != null || delEquipmentSuitEnhance != null)
				{
					UIManager.inst.ShowEquipmentSuitBenefitChangeTip(allAddedBenifit, allRemovedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
				}
			}
		});
	}

	public void OnReplaceBtnClick()
	{
		List<BenefitValuePair> allAddedBenifit;
		List<BenefitValuePair> allRemovedBenefit;
		ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance;
		ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance;
		// Looks up whatever sits in the slot for the selected item's type. The benefit call then
		// gets the new item first and the displaced one second.
		int equippedItemID = GetEquippedItemID(bagType, current.componentData.equipmentInfo.type);
		InventoryItemData myItemByItemID = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(current.componentData.itemId);
		InventoryItemData myItemByItemID2 = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(equippedItemID);
		Utils.GetEquipmentBenefitChangedInfo(bagType, myItemByItemID, myItemByItemID2, out allRemovedBenefit, out allAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);
		EquipmentManager.Instance.ReplaceEquipment(bagType, equippedItemID, (int)myItemByItemID.itemId, delegate(bool ret, object data)
		{
			if (ret)
			{
				Init(bagType);
				if (allAddedBenifit.Count > 0 || allRemovedBenefit.Count > 0 || addEquipmentSuitEnhance != null || delEquipmentSuitEnhance != null)
				{
					UIManager.inst.ShowEquipmentSuitBenefitChangeTip(allAddedBenifit, allRemovedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
				}
			}
		});
	}

	/// <summary>
	/// Returns the item id in the slot of the given type, with 0 meaning an empty slot. It also
	/// gives 0 when dragon knight data is absent or the bag is neither Hero nor DragonKnight.
	/// </summary>
	private int GetEquippedItemID(BagType bagType, int equipType)
	{
		if (bagType == BagType.DragonKnight)
		{
			if (PlayerData.inst.dragonKnightData != null)
			{
				return PlayerData.inst.dragonKnightData.equipments.GetSlotEquipID(equipType);
			}
			return 0;
		}
		if (bagType == BagType.Hero)
		{
			return PlayerData.inst.heroData.equipments.GetSlotEquipID(equipType);
		}
		return 0;
	}

	private void OnSelectedHandler(EquipmentRender selected)
	{
		// Clicking the entry that is already selected does nothing, and so does any click while
		// current is null. Otherwise the highlight moves, the info panel reloads and the buttons
		// are reconfigured.
		if (current != null && current.componentData.itemId != selected.componentData.itemId)
		{
			currentSelectItemID = selected.componentData.itemId;
			current.Select = false;
			current = selected;
			current.Select = true;
			info.Init(current.componentData.bagType, current.componentData.equipmentInfo.internalId, current.componentData.itemId);
			ConfigBtns();
		}
	}

	private void ConfigBtns()
	{
		InventoryItemData myItemByItemID = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(current.componentData.itemId);
		// Remove shows only for an equipped item. Equip shows when the slot of its type is empty,
		// and replace when the slot holds another item; both show only for unequipped items.
		removeBtn.gameObject.SetActive(myItemByItemID.isEquipped);
		equipBtn.gameObject.SetActive(GetEquippedItemID(bagType, current.componentData.equipmentInfo.type) == 0 && !myItemByItemID.isEquipped);
		replaceBtn.gameObject.SetActive(GetEquippedItemID(bagType, current.componentData.equipmentInfo.type) > 0 && !myItemByItemID.isEquipped);
		// The level check only enables or disables the visible buttons. With heroLevelMin 20 and
		// level 15, equip stays visible but greyed out.
		if (bagType == BagType.Hero)
		{
			equipBtn.isEnabled = current.componentData.equipmentInfo.heroLevelMin <= PlayerData.inst.heroData.level;
			replaceBtn.isEnabled = current.componentData.equipmentInfo.heroLevelMin <= PlayerData.inst.heroData.level;
		}
		else
		{
			// Any bag other than Hero is compared against the dragon knight level.
			equipBtn.isEnabled = current.componentData.equipmentInfo.heroLevelMin <= DragonKnightUtils.GetLevel();
			replaceBtn.isEnabled = current.componentData.equipmentInfo.heroLevelMin <= DragonKnightUtils.GetLevel();
		}
	}

	private void ClearGrid()
	{
		UIUtils.CleanGrid(grid);
	}

	/// <summary>
	/// Orders by slot type ascending, then quality descending, then heroLevelMin descending, then
	/// tendency ascending. For two items of the same type and quality, one needing level 30 comes
	/// before one needing level 10.
	/// </summary>
	private void Sort(List<long> list)
	{
		list.Sort(delegate(long x, long y)
		{
			InventoryItemData myItemByItemID = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(x);
			InventoryItemData myItemByItemID2 = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(y);
			ConfigEquipmentMainInfo data = ConfigManager.inst.GetEquipmentMain(bagType).GetData(myItemByItemID.internalId);
			ConfigEquipmentMainInfo data2 = ConfigManager.inst.GetEquipmentMain(bagType).GetData(myItemByItemID2.internalId);
			if (data.type == data2.type)
			{
				if (data.quality == data2.quality)
				{
					if (data.heroLevelMin == data2.heroLevelMin)
					{
						return data.tendency.CompareTo(data2.tendency);
					}
					return data2.heroLevelMin.CompareTo(data.heroLevelMin);
				}
				return data2.quality.CompareTo(data.quality);
			}
			return data.type.CompareTo(data2.type);
		});
	}
}
