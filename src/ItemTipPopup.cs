/*
 * Shows a tooltip for an item. OnOpen copies the parameter, hides the info panels and lets Check
 * show one panel chosen by the item's configured type, or the custom panel for an unknown item
 * when customTip is set. Check caches the benefits, suit group, gem-slot flag and equipment or
 * scroll data that later steps read. OnShow queues frame-delayed tasks, which Update drains once
 * _flag is set. Those tasks add the benefit, gem and suit rows into the containers, moving on to
 * the next container when one is full, and finally place the root beside the focus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class ItemTipPopup : Popup
{
	/// <summary>
	/// Copied field by field in OnOpen. itemId picks the panel and focus is the transform the tip
	/// is placed beside. customItemTipData is only read when itemId has no item config and
	/// customTip is true.
	/// </summary>
	public class Parameter : Popup.PopupParameter
	{
		public int itemId;
		public Transform focus;

		public long equipmentId;
		public long userId;
		public int enhanced;
		public bool customTip;
        public ItemTipCustomInfo.ItemTipData customItemTipData;
        public DB.InventoryItemData inventoryItemData;
    }

	private enum ItemType
	{
		Normal,
		Equip,
		Scroll,
		Hero,
		HeroChip,
		Chip,
		Custom
	}

	public UIGrid UIRoot;
	private int _itemId;

	public ItemTipBaseInfo normalInfo;
	public ItemTipEquipInfo equipInfo;
	public ItemTipScrollInfo scrollInfo;
	public ItemTipChipInfo chipInfo;
	public EquipmentBenefits benefitContent;
	public ItemTipHeroChipInfo heroChipInfo;
	public ItemTipHeroInfo heroInfo;
	public ItemTipCustomInfo customInfo;
	/// <summary>
	/// Sections are stacked into containers[_index]. NextContainer moves on to the next one when a
	/// gem or suit row no longer fits.
	/// </summary>
	public ItemTipContainer[] containers;

	/// <summary>
	/// Only reassigned by Check for equipment, scroll and chip types, so other items keep this
	/// default. It is passed on to the gem and suit rows.
	/// </summary>
	private BagType bagType = BagType.DragonKnight;

	private EquipmentSuitItem suitItem;
	private EquipmentGemItem gemItem;

	private int suitGroupId;
	private Benefits benefits;
	private ConfigEquipmentScrollInfo scrollStaticInfo;
	private ConfigEquipmentMainInfo equipmentInfo;
	private DB.InventoryItemData inventoryItemData;

	private bool hadGemSlots;

	private Queue<DelayTask> _task = new Queue<DelayTask>();

	/// <summary>
	/// Nothing runs until UpdateUI sets _flag. Each frame, every queued task is taken once and
	/// either runs or counts down. Unfinished tasks are re-enqueued in their original order.
	/// </summary>
	void Update()
	{
		if (!_flag)
		{
			return;
		}

		if (_task.Count == 0)
		{
			return;
		}
		var taskList = new List<DelayTask>();

		while (_task.Count > 0)
		{
			var task = _task.Dequeue();
			if (!task.Execute())
			{
				taskList.Add(task);
			}
		}

		_task.Clear();

        if (taskList.Count > 0)
		{
            for (int i = 0; i < taskList.Count; i++)
			{
				_task.Enqueue(taskList[i]);
			}
		}
	}

	private void AddTask(int delay, System.Action handler)
	{
		var task = new DelayTask();
		task.DelayFrame = delay;
		task.OnExecute = handler;
		_task.Enqueue(task);
	}

	private class DelayTask
	{
		public System.Action OnExecute;
		public int DelayFrame = 1;
		/// <summary>
		/// A task with DelayFrame n returns false on n calls and runs on call n+1, then returns
		/// true so Update drops it. For example, DelayFrame 2 gives false, false, then runs.
		/// </summary>
		public bool Execute()
		{
			if (DelayFrame > 0)
			{
				DelayFrame--;
				return false;
			}
			if (OnExecute != null)
			{
				OnExecute();
			}
			return true;
		}
	}

	private int _index;

	private ItemTipContainer Current
	{
		// An _index past the end falls back to the last container, so repeated NextContainer calls
		// keep adding to it.
		get { 
			if (containers.Length > _index)
			{
				return containers [_index];
			}
			return containers [containers.Length - 1];
		}
	}

	private Transform focus;

	private bool _flag;

	public long equipmentId;
	private long userId;
	private int _enhanced;
	private bool _customTip;
    private ItemTipCustomInfo.ItemTipData _customItemTipData;

    private ItemType _currentType;
    /// <summary>
    /// Fields are filled before ResetItems because Check reads them. orgParam is expected to be an
    /// ItemTipPopup.Parameter.
    /// </summary>
    public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		Parameter pam = orgParam as Parameter;
		_itemId = pam.itemId;
		focus = pam.focus;
		equipmentId = pam.equipmentId;
		userId = pam.userId;
		_enhanced = pam.enhanced;
		_customTip = pam.customTip;
        _customItemTipData = pam.customItemTipData;
        inventoryItemData = pam.inventoryItemData;
        ResetItems();
		AddEventHandler ();
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		UpdateUI ();
	}

	/// <summary>
	/// Besides showing one panel, this caches data for the queued steps: benefits for AddBenefits,
	/// suitGroupId for AddSuit, and hadGemSlots with inventory, scroll or equipment data for
	/// AddGems.
	/// </summary>
	void Check()
	{
		ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_itemId);
        GameObject obj = null;
		if (info != null) {
			switch (info.Type)
			{
			case ItemBag.ItemType.equipment:
			case ItemBag.ItemType.dk_equipment:
                _currentType = ItemType.Equip;
				NGUITools.SetActive (equipInfo.gameObject, true);
				equipInfo.SetData (_itemId, equipmentId, userId, _enhanced);
				benefits = equipInfo.GetBenefit ();
				obj = equipInfo.gameObject;
				suitGroupId = equipInfo.GetEquipSuitID ();
				// An inventoryItemData passed in the parameter takes precedence over the one the
				// equipment panel looks up.
				inventoryItemData = inventoryItemData != null ? inventoryItemData : equipInfo.GetInventoryItemData ();
				equipmentInfo = equipInfo.GetEquipmentInfo ();
				hadGemSlots = equipInfo.HadGemSlots ();
                break;
			case ItemBag.ItemType.equipment_scroll:
			case ItemBag.ItemType.dk_equipment_scroll:
                _currentType = ItemType.Scroll;
				NGUITools.SetActive (scrollInfo.gameObject, true);
				scrollInfo.SetData (_itemId);
				obj = scrollInfo.gameObject;
				benefits = scrollInfo.GetBenefit ();
				suitGroupId = scrollInfo.GetEquipSuitID ();
				scrollStaticInfo = scrollInfo.GetScrollInfo ();
				hadGemSlots = scrollInfo.HadGemSlots ();
                break;
			case ItemBag.ItemType.equipment_scroll_chip:
			case ItemBag.ItemType.dk_equipment_scroll_chip:
                _currentType = ItemType.Chip;
                NGUITools.SetActive (chipInfo.gameObject, true);
				chipInfo.SetData (_itemId);
				obj = chipInfo.gameObject;
				benefits = chipInfo.GetBenefit ();
				suitGroupId = chipInfo.GetEquipSuitID ();
				scrollStaticInfo = chipInfo.GetScrollInfo ();
				hadGemSlots = chipInfo.HadGemSlots ();
                break;
			case ItemBag.ItemType.parliament_hero_card:
                _currentType = ItemType.Hero;
                NGUITools.SetActive (heroInfo.gameObject, true);
				heroInfo.SetData (_itemId);
				obj = heroInfo.gameObject;
                break;
			case ItemBag.ItemType.parliament_hero_card_chip:
                _currentType = ItemType.HeroChip;
                NGUITools.SetActive (heroChipInfo.gameObject, true);
				heroChipInfo.SetData (_itemId);
				obj = heroChipInfo.gameObject;
                break;
			default:
                _currentType = ItemType.Normal;
                NGUITools.SetActive (normalInfo.gameObject, true);
				normalInfo.SetData (_itemId);
				obj = normalInfo.gameObject;
                break;
			}

            // For example, dk_equipment_scroll selects the Scroll panel with the DragonKnight bag,
            // while equipment_scroll selects the same panel with the Hero bag.
            if (info.Type == ItemBag.ItemType.dk_equipment || info.Type == ItemBag.ItemType.dk_equipment_scroll || info.Type == ItemBag.ItemType.dk_equipment_scroll_chip)
            {
                bagType = BagType.DragonKnight;
            }
            else if (info.Type == ItemBag.ItemType.equipment || info.Type == ItemBag.ItemType.equipment_scroll || info.Type == ItemBag.ItemType.equipment_scroll_chip)
            {
                bagType = BagType.Hero;
            }
		} else if (_customTip) {
            _currentType = ItemType.Custom;
            NGUITools.SetActive(customInfo.gameObject, true);
		    customInfo.SetData(_customItemTipData);
		    obj = customInfo.gameObject;
		}

        if (obj != null)
        {
            Current.AddChild(obj);
        }
    }

	void ResetItems()
	{
		NGUITools.SetActive (normalInfo.gameObject, false);
		NGUITools.SetActive (equipInfo.gameObject, false);
		NGUITools.SetActive (scrollInfo.gameObject, false);
		NGUITools.SetActive (chipInfo.gameObject, false);
		NGUITools.SetActive (heroInfo.gameObject, false);
		Check ();
	}

	/// <summary>
	/// Set in OnDestroy. The queued steps check it and return without touching the UI.
	/// </summary>
	private bool _isDestroy;
	void OnDestroy()
	{
		_isDestroy = true;
	}

	void RefreshCurrentContainer()
    {
		Current.RefreshTable ();
	}

	void UpdateUI()
	{
		// i starts at 1 and rises with each task, so with DelayTask's countdown the steps run on
		// consecutive Updates: benefits on the second, then gems, suit and positioning. Everything
		// shifts by one frame when the hero refresh is queued first.
		var i = 1;
        if (_currentType == ItemType.Hero || _currentType == ItemType.HeroChip)
        {
            AddTask(i++, RefreshCurrentContainer);
        }
        _flag = true;
		AddTask (i++, AddBenefits);

		AddTask (i++, AddGems);

		AddTask (i++, AddSuit);

		AddTask (i++, ResetPosition);
	}

	void ResetPosition()
	{
		if (_isDestroy)
		{
			return;
		}
		Vector3 localFocus = this.transform.InverseTransformPoint (focus.position);

		Bounds focusBounds = NGUIMath.CalculateRelativeWidgetBounds (focus);
		Bounds relativeBounds = NGUIMath.CalculateRelativeWidgetBounds (this.transform, focus);

		Bounds rootBounds = NGUIMath.CalculateRelativeWidgetBounds (UIRoot.transform);

		// Half the UI root's manual size. The checks below treat -width..width and -height..height
		// as the usable range.
		int width = UI.UIManager.inst.uiRoot.manualWidth / 2;
		int height = UI.UIManager.inst.uiRoot.manualHeight / 2;

		var pos = UIRoot.transform.localPosition;

		int right = (int)relativeBounds.max.x;
		int top = (int)relativeBounds.max.y;
		int left = (int)relativeBounds.min.x;
		int bottom = (int)relativeBounds.min.y;
		int root_width = (int)rootBounds.size.x;
		int root_height = (int)rootBounds.size.y;

		int x = 0;
		int y = -1;

		// The tip goes right of the focus if it fits, else left of it, else it is pinned to the
		// left limit. For example, with width 640, right 500, left 400 and root_width 200: 700 is
		// not below 640, but 200 is above -640, so x = 200.
		if (right + root_width < width)
		{
			x = right;
		}
		else if (left - root_width > -width)
		{
			x = left - root_width;
		}
		else
		{
			x = -width;
		}

		// The tip goes below the focus, aligned to its top, if it fits. Otherwise it goes above,
		// with its bottom at the focus bottom, or else it is pinned to the top limit.
		if (top - root_height > -height)
		{
			y = top;
		}
		else if (bottom + root_height < height)
		{
			y = bottom + root_height;
		}
		else
		{
			y = height;
		}

		pos.x = x;
		pos.y = y;

		UIRoot.transform.localPosition = pos;
	}

	void AddEventHandler()
	{
	}

	void RemoveEventHandler()
	{
	
	}

	void AddBenefits()
	{
		if (_isDestroy)
		{
			return;
		}
		// Only the equipment, scroll and chip branches assign benefits. When it is null, no
		// benefit section is added.
		if (benefits != null)
		{
			NGUITools.SetActive (benefitContent.gameObject, true);
			benefitContent.Init (benefits);
			Current.AddChild (benefitContent.gameObject);
		}
	}

	void AddGems()
	{
		if (_isDestroy)
		{
			return;
		}

		if (hadGemSlots)
		{
			// The prefab is copied under UIRoot and its asset unloaded. The copy is then
			// configured and added to the current container.
			GameObject go = AssetManager.Instance.Load ("Prefab/UI/Common/EquipmentGemItem", null) as GameObject;
			go = Utils.DuplicateGOB (go, this.UIRoot.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.SetActive (true);
			AssetManager.Instance.UnLoadAsset ("Prefab/UI/Common/EquipmentGemItem", null, null);
			gemItem = go.GetComponent<EquipmentGemItem> ();

			// Data comes from the inventory item first, then the scroll config, then the equipment
			// config. If none is set, the row is added without SetData.
			if (inventoryItemData != null)
			{
				gemItem.SetData (inventoryItemData, false, null);
			}
			else if (scrollStaticInfo != null)
			{
				gemItem.SetData (bagType, scrollStaticInfo, null);
			}
			else if (equipmentInfo != null)
			{
				gemItem.SetData (bagType, equipmentInfo.internalId, null);
			}

			// If the row would overflow the current container, the next container is started
			// before the row is added.
			if (Current.IsFull (gemItem.gameObject, focus.localPosition))
			{
				NextContainer ();
			}

			Current.AddChild (gemItem.gameObject);

			Vector3 old_locl_sca = go.transform.localScale;
			old_locl_sca.x = old_locl_sca.y = 0.68f;
			old_locl_sca.z = 1f;
			go.transform.localScale = old_locl_sca;
		}
	}

	void AddSuit()
	{
		if (_isDestroy)
		{
			return;
		}

		// suitGroupId stays 0 unless a panel returned a group, so plain items add no suit row.
		if (suitGroupId > 0)
		{
			GameObject go = AssetManager.Instance.Load ("Prefab/UI/Common/EquipmentSuitItem", null) as GameObject;
			go = Utils.DuplicateGOB (go, this.UIRoot.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.SetActive (true);
			AssetManager.Instance.UnLoadAsset("Prefab/UI/Common/EquipmentSuitItem", null, null);
			suitItem = go.GetComponent<EquipmentSuitItem> ();
			suitItem.SetData (bagType, suitGroupId);

			if (Current.IsFull (suitItem.gameObject, focus.localPosition))
			{
				NextContainer ();
			}

			Current.AddChild (suitItem.gameObject);

			Vector3 old_locl_sca = go.transform.localScale;
			old_locl_sca.x = old_locl_sca.y = 0.68f;
			old_locl_sca.z = 1f;
			go.transform.localScale = old_locl_sca;
		}
	}

	void NextContainer()
	{
		// Also activates the newly current container, which is the last one again once _index has
		// passed the end.
		_index += 1;
		NGUITools.SetActive (Current.gameObject, true);
	}

	void AddEnhand()
	{

	}

	void SetPosition()
	{

	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		// Only the normal, hero and hero-chip panels are disposed and cleared here.
		base.OnClose (orgParam);
		RemoveEventHandler ();

		if (normalInfo != null)
		{
			normalInfo.Dispose ();
			normalInfo = null;
		}

        if (heroChipInfo != null)
		{
			heroChipInfo.Dispose ();
			heroChipInfo = null;
		}

		if (heroInfo != null)
		{
			heroInfo.Dispose ();
			heroInfo = null;
		}
	}
}
