using System.Collections.Generic;
using static Benefits;
using DB;
using UI;
using UnityEngine;

/// <summary>
/// Preview of what breaking an item returns; it also loads the reward animator so the returns fly
/// in on success.
/// </summary>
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

	private ConfigEquipmentMainInfo info;

	private InventoryItemData inventory;

	private BagType bagType;

	private long itemID;

	private void Init()
	{
		inventory = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(itemID);
		int enhanced = inventory.enhanced;
		equipmentComponent.FeedData(new EquipmentComponentData(info.internalId, enhanced, bagType, inventory.itemId));
		int num = 0;
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		// Steel and materials are summed for every level from 0 up to and including the current
		// one, e.g. an item at +2 adds levels 0, 1 and 2.
		for (int i = 0; i <= enhanced; i++)
		{
			ConfigEquipmentPropertyInfo dataByEquipIDAndEnhanceLevel = ConfigManager.inst.GetEquipmentProperty(bagType).GetDataByEquipIDAndEnhanceLevel(info.internalId, i);
			// Each level's steel goes through the benefit calculation and is rounded up before
			// being added, so rounding happens per level.
			num += Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData(dataByEquipIDAndEnhanceLevel.steelValue, "calc_crafting_steel_cost"));
			if (dataByEquipIDAndEnhanceLevel.Materials == null)
			{
				continue;
			}
			List<Materials.MaterialElement> materials = dataByEquipIDAndEnhanceLevel.Materials.GetMaterials();
			for (int j = 0; j < materials.Count; j++)
			{
				AddMaterialElement(materials[j], dictionary);
			}
		}
		// The scroll that forged the item also returns its materials.
		ConfigEquipmentScrollInfo dataByEquipmentID = ConfigManager.inst.GetEquipmentScroll(bagType).GetDataByEquipmentID(info.internalId);
		GameObject gameObject = NGUITools.AddChild(grid.gameObject, template.gameObject);
		gameObject.SetActive(true);
		gameObject.GetComponent<Icon>().FeedData(new IconData("Texture/BuildingConstruction/steel_icon", new string[2]
		{
			Utils.XLAT("id_uppercase_steel"),
			num.ToString()
		}));
		// Cleared first so rewards from an earlier popup do not carry over into this one.
		RewardsCollectionAnimator.Instance.Clear();
		ResRewardsInfo.Data data = new ResRewardsInfo.Data();
		data.count = num;
		data.rt = ResRewardsInfo.ResType.Steel;
		RewardsCollectionAnimator.Instance.Ress.Add(data);
		List<Materials.MaterialElement> materials2 = dataByEquipmentID.Materials.GetMaterials();
		for (int k = 0; k < materials2.Count; k++)
		{
			AddMaterialElement(materials2[k], dictionary);
		}
		List<GemData> allGemData = inventory.inlaidGems.GetAllGemData();
		// Each inlaid gem comes back as one copy of its item; equal gems add up under one key.
		foreach (GemData item in allGemData)
		{
			ConfigEquipmentGemInfo data2 = ConfigManager.inst.DB_EquipmentGem.GetData(item.ConfigId);
			AddGemElement(data2.itemID, 1, dictionary);
		}
		// Materials and gems share one dictionary keyed by item id, so each item shows as a single
		// icon with its total.
		foreach (int key in dictionary.Keys)
		{
			int num2 = dictionary[key];
			ItemStaticInfo item2 = ConfigManager.inst.DB_Items.GetItem(key);
			GameObject gameObject2 = NGUITools.AddChild(grid.gameObject, template.gameObject);
			gameObject2.SetActive(true);
			gameObject2.GetComponent<Icon>().FeedData(new IconData(item2.ImagePath, new string[2]
			{
				item2.LocName,
				num2.ToString()
			}));
			ItemStaticInfo item3 = ConfigManager.inst.DB_Items.GetItem(key);
			ItemRewardInfo.Data data3 = new ItemRewardInfo.Data();
			data3.icon = item3.ImagePath;
			data3.count = num2;
			RewardsCollectionAnimator.Instance.items.Add(data3);
		}
		grid.Reposition();
	}

	/// <summary>
	/// Amounts are cast to int as they are added.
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
		// Only an equipped item changes stats when destroyed, so an unequipped one is passed as
		// null.
		Utils.GetEquipmentBenefitChangedInfo(bagType, null, (!inventory.isEquipped) ? null : inventory, out allRemovedBenefit, out allAddedBenifit, out addEquipmentSuitEnhance, out delEquipmentSuitEnhance);
		EquipmentManager.Instance.Disassemble(bagType, inventory.itemId, delegate(bool arg1, object arg2)
		{
			if (arg1)
			{
				// Rewards are animated only after the server confirms, then the popup closes
				// before the benefit tip shows.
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
