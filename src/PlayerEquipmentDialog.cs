/*
 * A dialog listing the player's equipment of one slot type, either from the hero bag or the dragon
 * knight bag. The list is sorted and its first item selected. Selecting an item refills the
 * details panel: item slot, benefit rows, gem item, suit item, action buttons, name and level
 * requirement. The equip, unequip and replace handlers compute the benefit change before sending
 * their request. On success they refresh the panel and show a tip when anything changed. Layout of
 * the benefit table is deferred to LateUpdate through a dirty flag, so several updates within one
 * frame cost a single reposition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;
using DB;

public class PlayerEquipmentDialog : Dialog
{
	/// <summary>
	/// Both prefabs are loaded through AssetManager and unloaded straight after being instantiated.
	/// </summary>
	public const string SUIT_GEM_PATH = "Prefab/UI/Common/EquipmentGemItem";
	public const string SUIT_ITEM_PATH = "Prefab/UI/Common/EquipmentSuitItem";
	
	/// <summary>
	/// equipmentType picks the slot category; bagType switches between the Hero and DragonKnight
	/// inventories, config tables, target dialogs and level source.
	/// </summary>
	public class Parameter : Dialog.DialogParameter
	{
		public HeroItemType equipmentType;
		public BagType bagType;
	}
	
	[SerializeField] private UILabel m_ItemTypeName;
	[SerializeField] private UITexture m_ItemCategory;
	[SerializeField] private UIButton m_EquipButton;
	[SerializeField] private UIButton m_UnequipButton;
	[SerializeField] private UIButton m_ReplaceButton;
	[SerializeField] private UIButton m_GotoForgeButton;
	[SerializeField] private UIButton m_GotoArmoryButton;
	
	[SerializeField] private HeroItemSlot m_ItemSlot;
	[SerializeField] private UILabel m_ItemName;
	[SerializeField] private UILabel m_ItemDescription;
	[SerializeField] private UILabel m_ItemFreezeDescription;
	
	[SerializeField] private UIScrollView m_BenefitScrollView;
	[SerializeField] private UITable m_BenefitTable;
	[SerializeField] private GameObject m_BenefitRenderer;
	
	[SerializeField] private UIScrollView m_ItemScrollView;
	[SerializeField] private UIGrid m_ItemGrid;
	[SerializeField] private GameObject m_ItemRenderer;
	
	[SerializeField] private GameObject m_RightNormal;
	[SerializeField] private GameObject m_RightEmpty;
	[SerializeField] private GameObject m_LeftNormal;
	[SerializeField] private GameObject m_LeftEmpty;
	[SerializeField] private GameObject m_BenefitTitle;
	
	[SerializeField] private Transform m_equipmentGemContainer;
	[SerializeField] private Transform m_equipmentSuitContainer;
	
	private Parameter m_Parameter;
	/// <summary>
	/// Keyed by itemId; Dictionary.Add throws if the inventory list ever holds the same itemId
	/// twice.
	/// </summary>
	private Dictionary<long, HeroItemSlot> m_ItemDict = new Dictionary<long, HeroItemSlot>();
	private List<HeroItemBenefitRenderer> m_BenefitList = new List<HeroItemBenefitRenderer>();
	private List<EquipmentSuitItem> m_AllEquipmentSuitItem = new List<EquipmentSuitItem>();
	private EquipmentGemItem _equipmentGemItem;
	
	/// <summary>
	/// Set by every panel update and consumed once per frame by LateUpdate.
	/// </summary>
	private bool _scrollViewDirty = false;
	
	/// <summary>
	/// Handed to each list slot through SetData and emptied together with the list.
	/// </summary>
	Group m_Group = new Group();
	
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		// The as-cast yields null for a parameter of any other type.
		m_Parameter = orgParam as Parameter;
	}
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		
		// A null parameter on show keeps the one stored by OnOpen or by an earlier show.
		if (orgParam != null)
			m_Parameter = orgParam as Parameter;
		UpdateUI();
	}
	
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		// Only the list slots and benefit rows are destroyed here; the gem and suit items stay
		// until the next selection replaces them.
		ClearItemList();
		ClearBenefitList();
	}
	
	public void OnGotoForge()
	{
		EquipmentForgeDlg.Parameter curParam = new EquipmentForgeDlg.Parameter ();
		curParam.bagType = m_Parameter.bagType;
		// Any bag type other than Hero opens the dragon knight variant.
		string dlgType = (m_Parameter.bagType == BagType.Hero) ? "Equipment/EquipmentForgeDlg" : "Equipment/DragonKnightEquipmentForgeDialog";
		UIManager.inst.OpenDlg(dlgType, curParam, true, true, true);
	}
	
	public void OnGotoArmory()
	{
		EquipmentTreasuryDlg.Parameter param = new EquipmentTreasuryDlg.Parameter ();
		// Reads the selected item; the armory button is active only when the list is non-empty,
		// and a non-empty list always auto-selects its first item.
		param.selectedEquipmentID = m_ItemSlot.ItemData.equipment.internalId;
		param.bagType = m_Parameter.bagType;
		string dlgType = (m_Parameter.bagType == BagType.Hero) ? "Equipment/EquipmentTreasuryDlg" : "Equipment/DragonKnightEquipmentTreasuryDialog";
		UIManager.inst.OpenDlg(dlgType, param, true, true, true); 
	}
	
	private void UpdateUI()
	{
		// Both buttons share one enabled state: for the hero bag a forge building above level 0 is
		// needed, while other bags are always enabled.
		m_GotoForgeButton.isEnabled = IsForgeAvailable;
		m_GotoArmoryButton.isEnabled = m_GotoForgeButton.isEnabled;
		
		m_ItemTypeName.text = HeroItemUtils.GetItemTypeName(m_Parameter.equipmentType, m_Parameter.bagType);
		string categoryPath = ConfigEquipmentMainInfo.GetCategoryPath(m_Parameter.equipmentType, m_Parameter.bagType);
		BuilderFactory.Instance.HandyBuild(m_ItemCategory, categoryPath, null, true, true, string.Empty);
		
		UpdateItemList();
	}
	
	bool IsForgeAvailable
	{
		get
		{
			if (m_Parameter.bagType == BagType.Hero)
			{
				return (CityManager.inst.GetHighestBuildingLevelFor ("forge") > 0);
			}
			return true;	
		}
	}
	
	void ClearItemList()
	{
		foreach (HeroItemSlot renderer in m_ItemDict.Values)
		{
			renderer.transform.parent = null;
			GameObject.Destroy(renderer.gameObject);
		}
		m_ItemDict.Clear();
		
		m_Group.ClearMembers();
	}
	void UpdateItemList()
	{
		ClearItemList();
		
		List<InventoryItemData> myItems = DBManager.inst.GetInventory(m_Parameter.bagType).GetMyItemListByType((int)m_Parameter.equipmentType);
		// Sorted before slots are created, so slot 0 is the top-ranked item and becomes the
		// default selection.
		myItems.Sort(CompareItemData);
		
		for (int i = 0; i < myItems.Count; ++i)
		{
			InventoryItemData itemData = myItems[i];
			
			GameObject itemRendererGO = GameObject.Instantiate(m_ItemRenderer) as GameObject;
	        itemRendererGO.SetActive(true);
	        itemRendererGO.transform.parent = m_ItemGrid.transform;
	        itemRendererGO.transform.localScale = Vector3.one;
			
			HeroItemSlot slot = itemRendererGO.GetComponent<HeroItemSlot>();
			slot.SetData(itemData, m_Group, OnItemSlotClicked);
			
			// Selects the first item so the details panel is never blank while the list has
			// entries.
			if (i ==  0)
			{
				OnItemSlotClicked(itemData);
				slot.Selected();
			}
			m_ItemDict.Add(itemData.itemId, slot);
		}
		
		// The normal and empty panels on both sides swap together on whether any item exists.
		m_RightNormal.SetActive(m_ItemDict.Count > 0);
		m_RightEmpty.SetActive(m_ItemDict.Count == 0);
		m_LeftNormal.SetActive(m_ItemDict.Count > 0);
		m_LeftEmpty.SetActive(m_ItemDict.Count == 0);
		
		// The forge shortcut appears only when there is nothing to show, and the armory shortcut
		// only when there is something.
		m_GotoForgeButton.gameObject.SetActive(m_ItemDict.Count == 0);
		m_GotoArmoryButton.gameObject.SetActive(m_ItemDict.Count > 0);
		RepositonItemGrid();
		m_ItemScrollView.ResetPosition();
	}
	void RepositonItemGrid()
	{
		// Uses the same ordering as the initial list sort, so later repositions re-sort the grid
		// after an item's equipped state changes.
		m_ItemGrid.sorting = UIGrid.Sorting.Custom;
		m_ItemGrid.onCustomSort = CompareItemRenderer;
		m_ItemGrid.Reposition();
	}

	static int CompareItemRenderer(Transform x, Transform y)
	{
		HeroItemSlot slotX = x.GetComponent<HeroItemSlot>();
		HeroItemSlot slotY = y.GetComponent<HeroItemSlot>();
		return CompareItemData(slotX.ItemData, slotY.ItemData);
	}
	/// <summary>
	/// Orders by equipped, quality and heroLevelMin descending, then tendency ascending. For
	/// example, with x.equipped 1 and y.equipped 0, the result is 0 - 1 = -1, so x comes first.
	/// </summary>
	static int CompareItemData(InventoryItemData x, InventoryItemData y)
	{
		int size = y.equipped - x.equipped;
		if (size != 0)
		{
			return size;
		}
		
		size = y.equipment.quality - x.equipment.quality;
		if (size != 0)
		{
			return size;
		}
		
		size = y.equipment.heroLevelMin - x.equipment.heroLevelMin;
		if (size != 0)
		{
			return size;
		}
		
		return x.equipment.tendency - y.equipment.tendency;
	}
	
	/// <summary>
	/// Makes m_ItemSlot hold the selected item, which the equip, unequip, replace and armory
	/// handlers read later.
	/// </summary>
	void OnItemSlotClicked(InventoryItemData itemData)
	{
		m_ItemSlot.SetData(itemData, null, null);
	
		UpdateBenefitList(itemData);
		UpdateEquipmentGem(itemData);
		UpdateEquipmentSuitBenefit (itemData);
		UpdateButtons(itemData);
		UpdateItemName(itemData);
		UpadteItemLevelRequired (itemData);
	}

	void ClearEquipmentSuitItem()
	{
		foreach (EquipmentSuitItem suitItem in m_AllEquipmentSuitItem)
		{
			suitItem.transform.parent = null;
			GameObject.Destroy(suitItem.gameObject);
		}
		m_AllEquipmentSuitItem.Clear();
	}
	private void UpdateEquipmentSuitBenefit(InventoryItemData itemData)
	{
		// At most one suit item exists at a time, and it is created only when the item's config
		// has a non-zero suitGroup.
		ClearEquipmentSuitItem ();
		var configEquip = ConfigManager.inst.GetEquipmentMain(m_Parameter.bagType).GetData(itemData.internalId);
		if (configEquip != null && configEquip.suitGroup != 0)
		{
			GameObject itemGo = UnityEngine.Object.Instantiate(AssetManager.Instance.Load(SUIT_ITEM_PATH, null)) as GameObject;
			AssetManager.Instance.UnLoadAsset(SUIT_ITEM_PATH, null, null);
			
			// Reattaching to the same parent moves the container to the end of its parent's child
			// list; worldPositionStays keeps its position on screen.
			Transform t = m_equipmentSuitContainer.transform.parent;
			m_equipmentSuitContainer.transform.SetParent(null, true);
			m_equipmentSuitContainer.SetParent(t, true);
			
			itemGo.transform.SetParent(m_equipmentSuitContainer, true);
			itemGo.transform.localScale = Vector3.one;
			itemGo.transform.localPosition = Vector3.zero;
			itemGo.SetActive(true);
			
			EquipmentSuitItem suitItem = itemGo.GetComponent<EquipmentSuitItem> ();
			suitItem.SetData(m_Parameter.bagType, configEquip.suitGroup);
			
			m_BenefitTable.Reposition();
			m_BenefitScrollView.ResetPosition();
			m_AllEquipmentSuitItem.Add(suitItem);
		}
		_scrollViewDirty = true;
	}
	private void UpdateEquipmentGem(InventoryItemData itemData)
	{
		// One gem item at a time: the old one is destroyed and a new one is always built for the
		// selected item.
		if (_equipmentGemItem)
		{
			GameObject.Destroy(_equipmentGemItem.gameObject);
			_equipmentGemItem = null;
		}
		GameObject itemGo = UnityEngine.Object.Instantiate(AssetManager.Instance.Load(SUIT_GEM_PATH, null)) as GameObject;
		AssetManager.Instance.UnLoadAsset(SUIT_GEM_PATH, null, null);
		itemGo.SetActive(true);
		
		// Same reattach step as for the suit container, moving the gem container to the end of its
		// parent's children.
		Transform t = m_equipmentGemContainer.transform.parent;
		m_equipmentGemContainer.transform.SetParent(null, true);
		m_equipmentGemContainer.SetParent(t, true);
		
		itemGo.transform.SetParent(m_equipmentGemContainer, true);
		itemGo.transform.localScale = Vector3.one;
		itemGo.transform.localPosition = Vector3.zero;
		_equipmentGemItem = itemGo.GetComponent<EquipmentGemItem> ();
		_equipmentGemItem.SetData(itemData, true, null);
		_scrollViewDirty = true;
	}
	private void UpdateItemName(InventoryItemData itemData)
	{
		ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(itemData.equipment.itemID);
		if(itemStaticInfo != null)
		{
			// An enhanced item shows its level after the name; for example, enhanced 3 gives
			// "Name+3". The label is then coloured by quality.
			if(itemData.enhanced > 0)
				m_ItemName.text = itemStaticInfo.LocName + "+" + itemData.enhanced;
			else
				m_ItemName.text = itemStaticInfo.LocName;

			EquipmentManager.Instance.ConfigQualityLabelWithColor(m_ItemName , itemData.equipment.quality);
		}
	}

	private void UpadteItemLevelRequired(InventoryItemData itemData)
	{
		int level = itemData.equipment.heroLevelMin;
		// The localized format takes the minimum level as {0}; the label turns red while the
		// current level is below it.
		string forgeLevel = (m_Parameter.bagType == BagType.Hero) ? Utils.XLAT("forge_equip_requirement") : Utils.XLAT("dragon_knight_equip_level_requirement");
		m_ItemDescription.text = string.Format(forgeLevel, level);
		if (level > GetLevel ())
			m_ItemDescription.color = Color.red;
		else
			m_ItemDescription.color = Color.white;
		
		m_ItemFreezeDescription.text = itemData.FreezeHint;
		
		// The freeze hint is shown only for frozen items.
		NGUITools.SetActive(m_ItemFreezeDescription.gameObject, itemData.IsFreeze);
	}

	private void UpdateButtons(InventoryItemData itemData)
	{
		// An ID of 0 means the slot is empty. If the selected item is equipped, only Unequip
		// shows; if the slot is empty, Equip shows; if another item is equipped, Replace shows.
		// Equip and Replace are shown but disabled below the level requirement; for example, level
		// 20 against a minimum of 25 gives a greyed Replace.
		long fromID = GetEquippedItemID();
		bool isAnotherItemEquipped = (fromID != 0) && (itemData.itemId != fromID);
		bool requiredPassed = GetLevel() >= itemData.equipment.heroLevelMin;
		
		m_EquipButton.gameObject.SetActive(!itemData.isEquipped && !isAnotherItemEquipped);
		m_ReplaceButton.gameObject.SetActive(!itemData.isEquipped && isAnotherItemEquipped);
		m_UnequipButton.gameObject.SetActive(itemData.isEquipped);
		
		m_EquipButton.isEnabled = requiredPassed;
		m_ReplaceButton.isEnabled = requiredPassed;
	}
	
	void ClearBenefitList()
	{
		foreach (HeroItemBenefitRenderer renderer in m_BenefitList)
		{
			renderer.transform.parent = null;
			GameObject.Destroy(renderer.gameObject);
		}
		m_BenefitList.Clear();
	}
	void UpdateBenefitList(InventoryItemData itemData)
	{
		// Moving the title to the end of the table's children puts it ahead of the benefit rows
		// added below.
		m_BenefitTitle.transform.SetParent(null, true);
		m_BenefitTitle.transform.SetParent(m_BenefitTable.transform, true);
		
		ClearBenefitList();
		
		int internalId = itemData.equipment.internalId;
		int enhanceLevel = itemData.enhanced;
		// Benefits come from the property row for this equipment ID at its current enhance level.
		var equipment = ConfigManager.inst.GetEquipmentProperty(m_Parameter.bagType).GetDataByEquipIDAndEnhanceLevel(internalId, enhanceLevel);

		List<Benefits.BenefitValuePair> itemBenefitPairs = equipment.benefits.GetBenefitsPairs();
		for (int i = 0; i < itemBenefitPairs.Count; ++i)
		{
			Benefits.BenefitValuePair benefitPair = itemBenefitPairs[i];
			// Each benefit ID is looked up in the property table for its display name, formatted
			// value and icon.
			PropertyDefinition property = ConfigManager.inst.DB_Properties[benefitPair.internalID];
			
			string benefitName = property.Name;
			string benefitDesc = property.ConvertToDisplayString(benefitPair.value, true, true);
			
			GameObject renderer = GameObject.Instantiate(m_BenefitRenderer) as GameObject;
			renderer.SetActive(true);
			renderer.transform.parent = m_BenefitTable.transform;
			renderer.transform.localScale = Vector3.one;
			HeroItemBenefitRenderer BenefitRenderer = renderer.GetComponent<HeroItemBenefitRenderer>();
			BenefitRenderer.SetData (benefitName, benefitDesc, property.ImagePath);
			m_BenefitList.Add(BenefitRenderer);
		}
		_scrollViewDirty = true;
	}
	
	/// <summary>
	/// Runs once after all of this frame's panel changes, so one Reposition and one scroll reset
	/// cover every update.
	/// </summary>
	void LateUpdate()
	{
		if (_scrollViewDirty)
		{
			_scrollViewDirty = false;
			m_BenefitTable.Reposition();
			m_BenefitScrollView.ResetPosition();
		}
	}
	
	//----------------Event Handler----------------------------
	public void OnCloseClicked()
	{
		UIManager.inst.BackToPreDlg(null, null);
	}
	
	public void OnEquip()
	{
		List<Benefits.BenefitValuePair> AllAddedBenifit;
		List<Benefits.BenefitValuePair> AllRemovedBenefit;
		ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance;
		ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance;
		
		// Computed before the request, while the inventory still shows the old state; the call
		// receives the added item and no removed item.
		Utils.GetEquipmentBenefitChangedInfo(m_Parameter.bagType, m_ItemSlot.ItemData, null, out AllRemovedBenefit, out AllAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);
		
		// The long itemId is cast to int for the request; the panel refreshes and the tip appears
		// only when the callback reports success.
		EquipmentManager.Instance.Equip(m_Parameter.bagType, (int)m_ItemSlot.ItemData.itemId, (bool ret, object payload) => {
			if (ret) {
				UpdateItemListAfterOperation ();
				
				if (AllAddedBenifit.Count >0 || AllRemovedBenefit.Count > 0 || addEquipmentSuitEnhance != null || delEquipmentSuitEnhance != null) {
					UIManager.inst.ShowEquipmentSuitBenefitChangeTip(AllAddedBenifit, AllRemovedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
				}
			}
		});
	}
	
	public void OnUnequip()
	{

		List<Benefits.BenefitValuePair> AllAddedBenifit;
		List<Benefits.BenefitValuePair> AllRemovedBenefit;
		ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance;
		ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance;

		// Mirror of OnEquip: no item is added, and the selected item counts as removed.
		Utils.GetEquipmentBenefitChangedInfo(m_Parameter.bagType, null, m_ItemSlot.ItemData, out AllRemovedBenefit, out AllAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);
		
		EquipmentManager.Instance.UnEquip(m_Parameter.bagType, (int)m_ItemSlot.ItemData.itemId, (bool ret, object payload) => {
			if (ret) {
				UpdateItemListAfterOperation ();
				
				if (AllAddedBenifit.Count >0 || AllRemovedBenefit.Count > 0 || addEquipmentSuitEnhance != null || delEquipmentSuitEnhance != null) {
					UIManager.inst.ShowEquipmentSuitBenefitChangeTip(AllAddedBenifit, AllRemovedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
				}
			}
		});
	}
	
	public void OnReplace()
	{
		List<Benefits.BenefitValuePair> AllAddedBenifit;
		List<Benefits.BenefitValuePair> AllRemovedBenefit;
		ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance;
		ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance;
		// The currently equipped item is fetched from the inventory by the player's uid, so the
		// diff covers both the item leaving and the one arriving.
		int fromId = GetEquippedItemID ();
		var equipmentToremove = DBManager.inst.GetInventory (m_Parameter.bagType).GetByItemID (PlayerData.inst.uid, fromId);
		Utils.GetEquipmentBenefitChangedInfo(m_Parameter.bagType, m_ItemSlot.ItemData, equipmentToremove, out AllRemovedBenefit, out AllAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);

		EquipmentManager.Instance.ReplaceEquipment(m_Parameter.bagType, fromId, (int)m_ItemSlot.ItemData.itemId, (bool ret, object payload) => 
		{
			if (ret)
			{
				UpdateItemListAfterOperation();
				if (AllAddedBenifit.Count >0 || AllRemovedBenefit.Count > 0 || addEquipmentSuitEnhance != null || delEquipmentSuitEnhance != null) {
					UIManager.inst.ShowEquipmentSuitBenefitChangeTip(AllAddedBenifit, AllRemovedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
				}
			}
		});
	}
	
	/// <summary>
	/// Returns 0 when the slot is empty, when dragon knight data is missing, or for any other bag
	/// type.
	/// </summary>
	int GetEquippedItemID()
	{
		if(m_Parameter.bagType == BagType.DragonKnight)
		{
			if(PlayerData.inst.dragonKnightData != null)
				return PlayerData.inst.dragonKnightData.equipments.GetSlotEquipID((int)m_Parameter.equipmentType);

			return 0;
		}

		if (m_Parameter.bagType == BagType.Hero)
		{
			return PlayerData.inst.heroData.equipments.GetSlotEquipID((int)m_Parameter.equipmentType);
		}
		return 0;
	}
	
	/// <summary>
	/// Level used for equip requirements. Missing knight data counts as level 0.
	/// </summary>
	int GetLevel()
	{
		// Compared with equipment.heroLevelMin by both the level label and the Equip and Replace
		// enablement.
		if(m_Parameter.bagType == BagType.DragonKnight)
		{
			if(PlayerData.inst.dragonKnightData != null)
				return PlayerData.inst.dragonKnightData.Level;

			return 0;
		}

		if (m_Parameter.bagType == BagType.Hero)
		{
			return PlayerData.inst.heroData.level;
		}
		return 0;
	}
	
	/// <summary>
	/// Keeps the current list and selection: it re-runs the selection on the same item, refreshes
	/// every slot's display, then re-sorts the grid so that a newly equipped item moves to the
	/// front.
	/// </summary>
	void UpdateItemListAfterOperation()
	{
		OnItemSlotClicked(m_ItemSlot.ItemData);
		foreach (HeroItemSlot slot in m_ItemDict.Values)
		{
			slot.UpdateUI();
		}
		RepositonItemGrid();
	}
}
