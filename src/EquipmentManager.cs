/*
 * Singleton that sends equipment requests to the server: forge, collect, scroll combination,
 * enhance, disassemble, equip, unequip and replace. It also answers status queries about forge
 * queues, equipped slots, enhancement and combinable scroll chips. Each request builds a
 * Hashtable, picks a hero or dragon knight action by bag type and forwards the server result to an
 * optional callback, sometimes after a toast or chat message. Init hooks game mode readiness,
 * which in turn hooks item creation; Dispose undoes both. The only instance state is the list of
 * scroll chip ids already noticed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class EquipmentManager
{
	/// <summary>
	/// Comparison built on first use by Sort and reused for every later call.
	/// </summary>
	private static Comparison<ConfigEquipmentScrollChipInfo> sort;

	/// <summary>
	/// Chip item ids the player has already been told about. GetSynAbleScrollChip skips them, and
	/// nothing here removes entries.
	/// </summary>
	private List<int> noticedScrollChipItemID = new List<int>();

	private static EquipmentManager m_Instance = null;

	/// <summary>
	/// Created on first access and kept from then on.
	/// </summary>
	public static EquipmentManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new EquipmentManager();
			}
			return m_Instance;
		}
	}

	public void Init()
	{
		GameEngine.Instance.OnGameModeReady += OnGameModeReady;
	}

	private void OnGameModeReady()
	{
		// The item subscription waits until the game mode is ready.
		DBManager.inst.DB_Item.onDataCreated += OnItemCreate;
	}

	public void Dispose()
	{
		DBManager.inst.DB_Item.onDataCreated -= OnItemCreate;
		GameEngine.Instance.OnGameModeReady -= OnGameModeReady;
	}

	private void OnItemCreate(int item_id)
	{
		ConsumableItemData consumableItemData = DBManager.inst.DB_Item.Datas[item_id];
		// A null entry is skipped; otherwise the newly created consumable is marked as new.
		if (consumableItemData != null)
		{
			consumableItemData.isNew = true;
		}
	}

	public void ForgeEquipment(BagType bagType, int scrollID, bool instant, int gold, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("scroll_id", scrollID);
		postData.Add("instant", instant);
		postData.Add("gold", gold);
		// Only the Hero bag sends the forge building id.
		if (bagType == BagType.Hero)
		{
			postData.Add("building_id", CitadelSystem.inst.GetForge().mBuildingID);
		}
		// Any bag other than DragonKnight uses the Blacksmith action.
		string action = ((bagType != BagType.DragonKnight) ? "Blacksmith:forge" : "dragonKnight:forge");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	public void CollectEquipment(BagType bagType, Action<bool, object> callBack = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		if (bagType == BagType.Hero)
		{
			postData.Add("building_id", CitadelSystem.inst.GetForge().mBuildingID);
		}
		string action = ((bagType != BagType.DragonKnight) ? "Blacksmith:collect" : "dragonKnight:collectEquip");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			if (callBack != null)
			{
				// The callback runs before the chat message. The announcement sits inside the
				// callback check, so it is sent only when a callback was given and the request
				// succeeded.
				callBack(ret, data);
				if (!ret)
				{
					return;
				}
				Hashtable result = data as Hashtable;
				// The reply must carry equip_id, which is parsed as an int and looked up in the
				// bag's equipment config.
				int equipInternalId = int.Parse(result["equip_id"].ToString());
				ConfigEquipmentMain equipmentMain = ConfigManager.inst.GetEquipmentMain(bagType);
				ConfigEquipmentMainInfo configEquipmentMainInfo = equipmentMain.GetData(equipInternalId);
				if (bagType == BagType.Hero)
				{
					ChatMessageManager.SendForgeSuccessMessage(configEquipmentMainInfo.LocNameId, configEquipmentMainInfo.quality, equipInternalId, 0);
				}
				else
				{
					ChatMessageManager.SendForgeDKSuccessMessage(configEquipmentMainInfo.LocNameId, configEquipmentMainInfo.quality, equipInternalId, 0);
				}
			}
		});
	}

	public void CombinScroll(BagType bagType, int chipID, int amount, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("chip_id", chipID);
		postData.Add("amount", amount);
		string action = ((bagType != BagType.DragonKnight) ? "Blacksmith:combineScroll" : "dragonKnight:combineScroll");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	public void Enhance(BagType bagType, long equipID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("item_id", equipID);
		string action = ((bagType != BagType.DragonKnight) ? "Blacksmith:enhance" : "dragonKnight:enhanceEquip");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			// On success, before the callback, the code may announce the result in chat and then
			// shows a toast.
			if (ret)
			{
				Hashtable result = data as Hashtable;
				int equipInternalId = int.Parse(result["equip_id"].ToString());
				ConfigEquipmentMain equipmentMain = ConfigManager.inst.GetEquipmentMain(bagType);
				ConfigEquipmentMainInfo configEquipmentMainInfo = equipmentMain.GetData(equipInternalId);
				InventoryItemData myItemByItemID = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(equipID);
				string coloredName = Utils.GetColoredString(configEquipmentMainInfo.LocName + ((myItemByItemID.enhanced > 0) ? ("+" + myItemByItemID.enhanced) : string.Empty), EquipmentConst.QULITY_COLOR_MAP[configEquipmentMainInfo.quality]);
				// The chat announcement is sent only when the stored item shows at least one
				// enhance level, which is passed both as text and as a number.
				if (myItemByItemID.enhanced > 0)
				{
					if (bagType == BagType.Hero)
					{
						ChatMessageManager.SendEquiomentEnhance(configEquipmentMainInfo.LocNameId, configEquipmentMainInfo.quality, myItemByItemID.enhanced.ToString(), equipInternalId, myItemByItemID.enhanced);
					}
					else
					{
						ChatMessageManager.SendEquiomentEnhanceDK(configEquipmentMainInfo.LocNameId, configEquipmentMainInfo.quality, myItemByItemID.enhanced.ToString(), equipInternalId, myItemByItemID.enhanced);
					}
				}
				UIManager.inst.ShowBasicToast("toast_equipment_enhance_success");
			}
			// The callback fires for both outcomes, after the success handling.
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	public void Disassemble(BagType bagType, long itemId, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("item_id", itemId);
		string action = ((bagType != BagType.DragonKnight) ? "Blacksmith:disassemble" : "dragonKnight:disassambleEquip");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	public void Equip(BagType bagType, long itemID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("item_id", itemID);
		// For equip, unequip and replace the test is reversed: any bag other than Hero uses the
		// dragon knight action.
		string action = ((bagType != BagType.Hero) ? "dragonKnight:equip" : "Hero:equip");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			if (ret)
			{
				UIManager.inst.ShowBasicToast("toast_equipment_equip_success");
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	public void UnEquip(BagType bagType, long itemID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("item_id", itemID);
		string action = ((bagType != BagType.Hero) ? "dragonKnight:unequip" : "Hero:unequip");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			if (ret)
			{
				UIManager.inst.ShowBasicToast("toast_equipment_remove_success");
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	public void ReplaceEquipment(BagType bagType, long oldItemID, long newItemID, Action<bool, object> callback = null)
	{
		Hashtable postData = new Hashtable();
		postData.Add("old_item_id", oldItemID);
		postData.Add("new_item_id", newItemID);
		string action = ((bagType != BagType.Hero) ? "dragonKnight:replaceEquipment" : "Hero:replaceEquipment");
		MessageHub.inst.GetPortByAction(action).SendRequest(postData, delegate(bool ret, object data)
		{
			if (ret)
			{
				UIManager.inst.ShowBasicToast("toast_equipment_replace_success");
			}
			if (callback != null)
			{
				callback(ret, data);
			}
		});
	}

	/// <summary>
	/// Returns 0 for an empty slot, for missing dragon knight data or for a bag that is neither
	/// Hero nor DragonKnight.
	/// </summary>
	public int GetEquippedItemID(BagType bagType, int equipType)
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

	public void ConfigQualityLabelWithColor(UILabel label, int quality)
	{
		label.color = GetColorWithQuality(quality);
	}

	/// <summary>
	/// Counts free forge queues: 1 when no forge job of the bag's kind exists, otherwise 0. Any
	/// other bag gives 0.
	/// </summary>
	public int GetOwnForgeQueue(BagType bagType)
	{
		if (bagType == BagType.Hero)
		{
			JobHandle forgeJob = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_FORGE);
			return (forgeJob == null) ? 1 : 0;
		}
		if (bagType == BagType.DragonKnight)
		{
			JobHandle dkForgeJob = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_DK_FORGE);
			return (dkForgeJob == null) ? 1 : 0;
		}
		return 0;
	}

	/// <summary>
	/// Hero bags use the forge building's in-building flag, and a missing forge means false. Dragon
	/// knight bags check whether the uncollected list is non-empty.
	/// </summary>
	public bool HasUnCollectedEquipment(BagType bagType)
	{
		if (bagType == BagType.Hero)
		{
			BuildingController forge = CitadelSystem.inst.GetForge();
			if (forge != null)
			{
				return forge.mBuildingItem.mInBuilding;
			}
			return false;
		}
		if (bagType == BagType.DragonKnight)
		{
			DragonKnightData dragonKnightData = PlayerData.inst.dragonKnightData;
			if (dragonKnightData != null)
			{
				return dragonKnightData.UncollectedEquipments.Count > 0;
			}
		}
		return false;
	}

	/// <summary>
	/// Only a Hero bag can report true, and only when the forge exists with a positive job id.
	/// </summary>
	public bool IsForgeConstructing(BagType bagType)
	{
		if (bagType == BagType.Hero)
		{
			BuildingController forge = CitadelSystem.inst.GetForge();
			if (forge != null)
			{
				return forge.mBuildingItem.mBuildingJobID > 0;
			}
		}
		return false;
	}

	public bool IsEnhancedToMax(BagType bagType, long itemID)
	{
		InventoryItemData myItemByItemID = DBManager.inst.GetInventory(bagType).GetMyItemByItemID(itemID);
		int enhanced = myItemByItemID.enhanced;
		int maxEnhanceLevel = ConfigManager.inst.GetEquipmentProperty(bagType).GetMaxEnhanceLevel(myItemByItemID.internalId);
		// True at or above the configured maximum, so an item at 10 with a max of 10 counts as
		// maxed.
		return enhanced >= maxEnhanceLevel;
	}

	public Color GetColorWithQuality(int quality)
	{
		return EquipmentConst.QULITY_COLOR_MAP[quality];
	}

	/// <summary>
	/// Gathers the config for every scroll chip item in the bag and sorts them best first. It
	/// returns the first chip not yet noticed whose owned count reaches combineReqValue, or null
	/// when none qualifies. For example, a chip needing 20 with 19 owned is skipped.
	/// </summary>
	public ConfigEquipmentScrollChipInfo GetSynAbleScrollChip(BagType bagType)
	{
		List<ConsumableItemData> consumableScrollChipItems = ItemBag.Instance.GetConsumableScrollChipItems(bagType);
		List<ConfigEquipmentScrollChipInfo> list = new List<ConfigEquipmentScrollChipInfo>();
		for (int i = 0; i < consumableScrollChipItems.Count; i++)
		{
			ConfigEquipmentScrollChipInfo dataByItemID = ConfigManager.inst.GetEquipmentScrollChip(bagType).GetDataByItemID(consumableScrollChipItems[i].internalId);
			list.Add(dataByItemID);
		}
		Sort(list);
		for (int j = 0; j < list.Count; j++)
		{
			int itemCount = ItemBag.Instance.GetItemCount(list[j].itemID);
			int combineReqValue = list[j].combineReqValue;
			if (!noticedScrollChipItemID.Contains(list[j].itemID) && combineReqValue <= itemCount)
			{
				return list[j];
			}
		}
		return null;
	}

	public void AddNoticedScrollChipItemID(int itemID)
	{
		// Adding an id twice keeps a single copy.
		if (!noticedScrollChipItemID.Contains(itemID))
		{
			noticedScrollChipItemID.Add(itemID);
		}
	}

	/// <summary>
	/// Sorts by quality descending, then level descending, so quality 3 at level 1 comes before
	/// quality 2 at level 5.
	/// </summary>
	private void Sort(List<ConfigEquipmentScrollChipInfo> list)
	{
		if (sort == null)
		{
			sort = delegate(ConfigEquipmentScrollChipInfo x, ConfigEquipmentScrollChipInfo y)
			{
				if (x.quality == y.quality)
				{
					return y.level.CompareTo(x.level);
				}
				return y.quality.CompareTo(x.quality);
			};
		}
		list.Sort(sort);
	}
}
