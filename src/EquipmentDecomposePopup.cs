/*
 * Popup that previews what disassembling one equipment item returns and then carries it out.
 * OnShow copies the parameter fields and calls Init. Init totals steel over every enhance level
 * reached and merges material, scroll and inlaid gem returns by item id. It shows one icon per
 * entry and queues the same amounts in RewardsCollectionAnimator. OnDecomposeBtnClick sends the
 * request and, on success, plays the queued rewards, closes the popup and may show a benefit
 * change tip.
 */
using System.Collections.Generic;
using static Benefits;
using DB;
using UI;
using UnityEngine;

public class EquipmentDecomposePopup : Popup
{
	public class Parameter : PopupParameter
	{
		public ConfigEquipmentMainInfo equipmentMainInfo;

		public BagType bagType;

		public long itemID;
	}

	public EquipmentComponent equipmentComponent;

	public Icon template;

	public UIGrid grid;

	/// <summary>
	/// Set by OnShow and read by Init, so Init must not run before OnShow.
	/// </summary>
	private ConfigEquipmentMainInfo info;

	private InventoryItemData inventory;

	private BagType bagType;

	private long itemID;

	private void Init()
	{
		inventory = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(itemID);
		int enhanced = inventory.enhanced;
		equipmentComponent.FeedData(new EquipmentComponentData(info.internalId, enhanced, bagType, inventory.itemId));
		int steelCount = 0;
		Dictionary<int, int> returnedItems = new Dictionary<int, int>();
		// The loop is inclusive: an item at enhanced 2 counts levels 0, 1 and 2.
		for (int i = 0; i <= enhanced; i++)
		{
			ConfigEquipmentPropertyInfo dataByEquipIDAndEnhanceLevel = ConfigManager.inst.GetEquipmentProperty(bagType).GetDataByEquipIDAndEnhanceLevel(info.internalId, i);
			// Each level is rounded up on its own, so values 10.2 and 5.5 give 11 + 6 = 17, not
			// 16.
			steelCount += Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData(dataByEquipIDAndEnhanceLevel.steelValue, "calc_crafting_steel_cost"));
			// A level without materials still adds its steel.
			if (dataByEquipIDAndEnhanceLevel.Materials == null)
			{
				continue;
			}
			List<Materials.MaterialElement> materials = dataByEquipIDAndEnhanceLevel.Materials.GetMaterials();
			for (int j = 0; j < materials.Count; j++)
			{
				AddMaterialElement(materials[j], returnedItems);
			}
		}
		ConfigEquipmentScrollInfo dataByEquipmentID = ConfigManager.inst.GetEquipmentScroll(bagType).GetDataByEquipmentID(info.internalId);
		GameObject steelIcon = NGUITools.AddChild(grid.gameObject, template.gameObject);
		steelIcon.SetActive(true);
		steelIcon.GetComponent<Icon>().FeedData(new IconData("Texture/BuildingConstruction/steel_icon", new string[2]
		{
			Utils.XLAT("id_uppercase_steel"),
			steelCount.ToString()
		}));
		// Clearing first leaves only this preview's rewards queued for the collect animation.
		RewardsCollectionAnimator.Instance.Clear();
		ResRewardsInfo.Data steelReward = new ResRewardsInfo.Data();
		steelReward.count = steelCount;
		steelReward.rt = ResRewardsInfo.ResType.Steel;
		RewardsCollectionAnimator.Instance.Ress.Add(steelReward);
		List<Materials.MaterialElement> scrollMaterials = dataByEquipmentID.Materials.GetMaterials();
		for (int k = 0; k < scrollMaterials.Count; k++)
		{
			AddMaterialElement(scrollMaterials[k], returnedItems);
		}
		List<GemData> allGemData = inventory.inlaidGems.GetAllGemData();
		foreach (GemData item in allGemData)
		{
			ConfigEquipmentGemInfo gemInfo = ConfigManager.inst.DB_EquipmentGem.GetData(item.ConfigId);
			// Each inlaid gem adds one of its item, keyed by the gem config's itemID, so two
			// identical gems show an amount of 2.
			AddGemElement(gemInfo.itemID, 1, returnedItems);
		}
		foreach (int key in returnedItems.Keys)
		{
			int amount = returnedItems[key];
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(key);
			GameObject itemIcon = NGUITools.AddChild(grid.gameObject, template.gameObject);
			itemIcon.SetActive(true);
			itemIcon.GetComponent<Icon>().FeedData(new IconData(itemInfo.ImagePath, new string[2]
			{
				itemInfo.LocName,
				amount.ToString()
			}));
			ItemStaticInfo rewardItemInfo = ConfigManager.inst.DB_Items.GetItem(key);
			ItemRewardInfo.Data itemReward = new ItemRewardInfo.Data();
			itemReward.icon = rewardItemInfo.ImagePath;
			itemReward.count = amount;
			RewardsCollectionAnimator.Instance.items.Add(itemReward);
		}
		grid.Reposition();
	}

	/// <summary>
	/// Adds to an existing entry or creates one, casting the amount to int; AddGemElement below
	/// does the same with a plain count.
	/// </summary>
	private static void AddMaterialElement(Materials.MaterialElement element, Dictionary<int, int> elements)
	{
		if (!elements.ContainsKey(element.internalID))
		{
			elements.Add(element.internalID, (int)element.amount);
		}
		else
		{
			elements[element.internalID] += (int)element.amount;
		}
	}

	private static void AddGemElement(int internalID, int count, Dictionary<int, int> elements)
	{
		if (!elements.ContainsKey(internalID))
		{
			elements.Add(internalID, count);
		}
		else
		{
			elements[internalID] += count;
		}
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		info = (orgParam as Parameter).equipmentMainInfo;
		bagType = (orgParam as Parameter).bagType;
		itemID = (orgParam as Parameter).itemID;
		Init();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
	}

	public void OnCloseBtnClick()
	{
		UIManager.inst.ClosePopup(ID);
	}

	public void OnDecomposeBtnClick()
	{
		List<BenefitValuePair> allAddedBenifit;
		List<BenefitValuePair> allRemovedBenefit;
		ConfigEquipmentSuitEnhanceInfo addEquipmentSuitEnhance;
		ConfigEquipmentSuitEnhanceInfo delEquipmentSuitEnhance;
		// The item is passed as taken off only when it is equipped, so an unequipped item yields
		// no benefit change and no tip. The delta is computed before the request, while the
		// inventory still holds the item.
		Utils.GetEquipmentBenefitChangedInfo(bagType, null, (!inventory.isEquipped) ? null : inventory, out allRemovedBenefit, out allAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);
		EquipmentManager.Instance.Disassemble(bagType, inventory.itemId, delegate(bool ret, object data)
		{
			if (ret)
			{
				// The rewards queued in Init play only on success; on failure the popup stays
				// open.
				RewardsCollectionAnimator.Instance.CollectItems();
				RewardsCollectionAnimator.Instance.CollectResource();
				OnCloseBtnClick();
				if (allAddedBenifit.Count > 0 || allRemovedBenefit.Count > 0 || addEquipmentSuitEnhance != null || delEquipmentSuitEnhance != null)
				{
					UIManager.inst.ShowEquipmentSuitBenefitChangeTip(allAddedBenifit, allRemovedBenefit, addEquipmentSuitEnhance, delEquipmentSuitEnhance);
				}
			}
		});
	}
}
