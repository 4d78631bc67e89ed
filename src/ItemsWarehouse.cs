/*
 * Shows the player's owned items of one type in rows of up to four, each an ItemGroupRenderer, and
 * lets the player open a row and use an item. Init subscribes once to item creation and removal,
 * drag start and a per-second tick. Dispose unsubscribes and disposes the rows. UpdateUI rebuilds
 * every row from the item database and reuses row objects kept in a stack. While the object is
 * inactive, a rebuild is deferred through needRefresh and runs on the next OnEnable. Opening a row
 * closes the others and may scroll the view so the row stays visible. Using an item may first ask
 * for confirmation when it changes the stronghold appearance.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using UI;

public class ItemsWarehouse : MonoBehaviour
{
	/// <summary>
	/// Inactive row objects waiting for reuse: Clear pushes them and CreateItemGroup pops them.
	/// </summary>
	Stack<GameObject> pools = new Stack<GameObject>();
	List<ItemGroupRenderer> list = new List<ItemGroupRenderer>();

	private bool init;
	public UIScrollView scrollView;
	public UITable table;
	public ItemGroupRenderer groupPrefab;
	public System.Action<int> OnItemSelected;
	int completeCount = 0;
	public GameObject dragGO;
	/// <summary>
	/// False until the first delayed scroll after a rebuild started by OnSelectedHandler; that
	/// scroll resets the view to its start. Later rebuilds only pull the view back within its
	/// bounds.
	/// </summary>
	private bool flag = false;
	private ItemBag.ItemType type;
	public UILabel empty;

	void Start()
	{
		Init();
	}

	bool needRefresh = false;
	/// <summary>
	/// When the object is inactive, the rebuild waits for OnEnable.
	/// </summary>
	public void SetData(ItemBag.ItemType type)
	{
		this.type = type;
		if (gameObject.activeSelf) {
			UpdateUI ();
		} else {
			needRefresh = true;
		}
	}

	void Init()
	{
		if (!init)
		{
			init = true;
			AddEventHandler();
		}
	}

	void OnEnable()
	{
		if (needRefresh) {
			UpdateUI ();
		}
	}

	void AddEventHandler()
	{
		DBManager.inst.DB_Item.onDataRemoved += OnItemDataChangeHandler;
		DBManager.inst.DB_Item.onDataCreated += OnItemDataChangeHandler;
		scrollView.onDragStarted += OnDragFinish;
		Oscillator.Instance.secondEvent += UpdateItemCd;
	}

	/// <summary>
	/// How far OnOpenHandler has scrolled to show an opened row, so a later call can scroll back by
	/// the same amount. Reset when a drag starts or the list is rebuilt.
	/// </summary>
	float moveDistance = 0;
	void OnDragFinish()
	{
		moveDistance = 0;
	}

	/// <summary>
	/// Rebuilds only when the created or removed item belongs to the current type; ids with no
	/// static info are ignored.
	/// </summary>
	void OnItemDataChangeHandler(int item_id)
	{
		ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
		int position = -1;
		if ((itemInfo != null) && (this.type == itemInfo.Type)) {
			if (gameObject.activeSelf) {
				UpdateUI();
			} else {
				needRefresh = true;
			}
		}
	}

	void RemoveEventHandler()
	{
		DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChangeHandler;
		DBManager.inst.DB_Item.onDataCreated -= OnItemDataChangeHandler;
		scrollView.onDragStarted -= OnDragFinish;
		// Unsubscribing from the tick is skipped once the oscillator is no longer available.
		if (Oscillator.IsAvailable)        
			Oscillator.Instance.secondEvent -= UpdateItemCd;
	}

	/// <summary>
	/// Forwards each tick to every row. Destroyed rows fail Unity's null check and are skipped.
	/// </summary>
	protected void UpdateItemCd(int delta)
	{
		foreach (var item in list)
		{
			if (item)
				item.UpdateItemCd (delta);
		}
	}

	public void Dispose()
	{
		RemoveEventHandler();
		for(int i = 0; i < list.Count; i++)
		{
			list[i].Dispose();
		}
		pools.Clear();
		this.list.Clear();
	}

	public void Refresh()
	{
		Init();
		OnSelectedHandler(0);
	}


	void OnSelectedHandler(int index)
	{
		flag = false;
		UpdateUI();
	}

	/// <summary>
	/// Rows are deactivated and moved back under the scroll view before going onto the stack, so
	/// the table no longer lays them out.
	/// </summary>
	public void Clear()
	{
		for(int i = 0; i < list.Count; i++)
		{
			list[i].Clear();
			list[i].gameObject.SetActive(false);
			list[i].transform.parent = scrollView.transform;
			pools.Push(list[i].gameObject);
		}
		list.Clear();
	}

	/// <summary>
	/// 私有方法
	/// </summary>
	void UpdateUI()
	{
		Init();
		moveDistance = 0;
		Clear();
		// Lists only items whose static info exists, matches the type and has InStore set, sorted
		// by ascending Priority.
		List<DB.ConsumableItemData> datas = new List<DB.ConsumableItemData>();
		foreach (var item in DBManager.inst.DB_Item.Datas.Values) 
		{
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item.internalId);
			if ((itemInfo != null) && (itemInfo.Type == type) && (itemInfo.InStore)) {
				datas.Add(item);
			}
		}

		datas.Sort(CompareShopItem);

		int count = 4;
		List<DB.ConsumableItemData> groupDatas = new List<DB.ConsumableItemData>();
		completeCount = 0;
		NGUITools.SetActive(empty.gameObject, datas.Count == 0);
		// Example: with 9 items, the fifth and ninth items each find a full group of four and
		// create it. That gives groups of 4 and 4, and after the loop the last item forms a group
		// of 1.
		for (int i = 0; i < datas.Count; i++)
		{
			if (groupDatas.Count < count)
			{
				groupDatas.Add(datas[i]);
			}
			else
			{
				CreateItemGroup(groupDatas);
				groupDatas = new List<DB.ConsumableItemData>();
				groupDatas.Add(datas[i]);
			}
		}
		if (groupDatas.Count != 0)
		{
			CreateItemGroup(groupDatas);
		}

		table.Reposition();
		Utils.ExecuteInSecs(0.001f, () => {
			try {
				if (!flag) {
					flag = true;
					scrollView.ResetPosition();
				}
				else {
					Bounds b = scrollView.bounds;
					Vector3 co = scrollView.panel.CalculateConstrainOffset(b.min, b.max);
					scrollView.MoveRelative(co);
				}
			} catch {
			}
			
		});
		needRefresh = false;
	}

	/// <summary>
	/// Takes a row from the stack when one is waiting and moves it under the table; otherwise it
	/// instantiates the prefab. Handlers are set again each time a row is used.
	/// </summary>
	void CreateItemGroup(List<DB.ConsumableItemData> datas)
	{
		GameObject go = null;
		if (pools.Count > 0) {
			go = pools.Pop();
			go.transform.parent = table.transform;
		}

		if (go == null) {
			go = NGUITools.AddChild(table.gameObject, groupPrefab.gameObject);
		}

		ItemGroupRenderer item = go.GetComponent<ItemGroupRenderer>();
		item.OnOpenHandler = OnOpenHandler;
		item.OnItemUseHandler = OnUseItemHandler;
		list.Add(item);
		item.SetData(datas);
		NGUITools.SetActive(go, true);
	}

	/// <summary>
	/// Closes every other row and lays the table out again before measuring, so the opened row's
	/// bounds are current.
	/// </summary>
	void OnOpenHandler(ItemGroupRenderer item)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != item ) {
				list[i].Close();
			}
		}
		table.repositionNow = true;
		table.Reposition();
		if (item.SelectedItemId > 0) {
			Vector4 c = scrollView.panel.finalClipRegion;
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(dragGO.transform, item.transform);
			// Example: a clip height of 601 is made even as 600 and halves to hy = 300, or 296
			// with a soft clip of 4. The view scrolls when b.max.y minus 537 falls below -hy/2, by
			// that gap less the distance already moved.
			int offset = Mathf.RoundToInt(c.w);
			if ((offset & 1) != 0) --offset;
			float hy = offset * 0.5f;
			hy = Mathf.Round(hy);
			if (scrollView.panel.clipping == UIDrawCall.Clipping.SoftClip) hy -= scrollView.panel.clipSoftness.y;
			
			float overStart = hy * 2;
 
			float startPos = b.max.y - 537;
			if (startPos < -hy * 0.5f) {
				float moveValue = -hy*0.5f - startPos;
				scrollView.MoveRelative(new Vector3(0, moveValue - moveDistance, 0));
				moveDistance = moveValue - moveDistance;
			}
		}
		// A negative selected id undoes the stored scroll. Listeners receive the selected id in
		// every case.
		if (item.SelectedItemId < 0) {
			scrollView.MoveRelative(new Vector3(0, -moveDistance, 0));
			moveDistance = 0;
		}
		if (OnItemSelected != null)
		{
			OnItemSelected(item.SelectedItemId);
		}
	}

	void OnReposistion()
	{
		this.table.onReposition -= OnReposistion;
		this.scrollView.ResetPosition();
		this.scrollView.RestrictWithinBounds(true);
	}


	/// <summary>
	/// Orders by the Priority in each item's static info, ascending.
	/// </summary>
	int CompareShopItem(DB.ConsumableItemData a, DB.ConsumableItemData b)
    {
        ItemStaticInfo aInfo = ConfigManager.inst.DB_Items.GetItem(a.internalId);
        ItemStaticInfo bInfo = ConfigManager.inst.DB_Items.GetItem(b.internalId);
        return aInfo.Priority.CompareTo(bInfo.Priority);
    }

    private int itemId;
    /// <summary>
    /// Follows the same check as a purchase: an item with Param1 set warns when it differs from the
    /// current decoration or when no decoration is set; otherwise the item is used at once. The id
    /// is kept for UseItem, the confirm callback.
    /// </summary>
    void OnUseItemHandler(int itemId)
    {

        string cur_prefixStrongholdModel = PlayerData.inst.playerCityData.decoration;

        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(itemId);
        this.itemId = itemId;
        if (item != null)
        {
            bool showWarn = false;
            string key = "stronghold_appearance_confirm_description";
            if (!string.IsNullOrEmpty(item.Param1))
            {
                if (!string.IsNullOrEmpty(cur_prefixStrongholdModel))
                {
                    if (cur_prefixStrongholdModel != item.Param1)
                    {
                        showWarn = true;
                    }
                }
                else
                {
                    key = "stronghold_appearance1_confirm_description";
                    showWarn = true;
                }
            }
            if (showWarn)
            {
                string result = I2.Loc.ScriptLocalization.Get(key, true);
                ShowWarning();
            }
            else
            {
                UseItem();
            }
        }
    }

    private void ShowWarning()
    {
        MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
        parameter.title = I2.Loc.ScriptLocalization.Get("id_uppercase_warning", true);
        parameter.content = I2.Loc.ScriptLocalization.Get("stronghold_appearance_confirm_description", true);
        parameter.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm", true);
        parameter.no = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel", true);
        parameter.yesCallback = UseItem;
        parameter.noCallback = null;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
    }

    /// <summary>
    /// Uses one of the stored item; the toast appears only on success.
    /// </summary>
    private void UseItem()
    {
        ItemBag.Instance.UseItem(itemId, 1, null, (bool ret, object arg) =>
        {
            if (ret)
            {
                string toast_cancel = I2.Loc.ScriptLocalization.Get("toast_stronghold_appearance_use_success", true);
                UIManager.inst.toast.Show(toast_cancel, null, 4.0f);
            }
        });
    }
}
