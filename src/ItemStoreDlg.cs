/*
 * Item store dialog that lists owned in-store items for the tab chosen in buttonBar, four per
 * ItemGroupRenderer row, inside a scroll view. UpdateUI rebuilds every row from the item database
 * and reuses rows pooled by Clear. A rebuild is triggered by tab selection, by item creation or
 * removal, or on enable after a deferred change. Rows report openings through OnOpenHandler, which
 * closes the other rows and scrolls the opened details into view. A once-per-second oscillator
 * event drives the rows' cooldown display.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;
using System;

public class ItemStoreDlg : MonoBehaviour
{
	public UIButtonBar buttonBar;
	private bool init = false;
    public UIScrollView scrollView;
    public UITable table;
    public ItemGroupRenderer groupPrefab;
    /// <summary>
    /// Index i is the category of tab i; tab 0, "all", shows every category.
    /// </summary>
    private string[] SHOPITEM_CATEGORIES = new string[] { "all", "general", "resources", "speed up", "combat", "chest" };
    private int completeCount = 0;
    public GameObject dragGO;
    private bool flag;

    public UILabel empty;

    /// <summary>
    /// Set when items changed while the dialog was not current or not active; OnEnable then
    /// rebuilds.
    /// </summary>
    private bool needRefresh = false;
    /// <summary>
    /// Row objects parked by Clear and reused by CreateItemGroup.
    /// </summary>
    private Stack<GameObject> pools = new Stack<GameObject>();
    private List<ItemGroupRenderer> list = new List<ItemGroupRenderer>();

    private int SelectedIndex
    {
        get{ return buttonBar.SelectedIndex; }
        set{ buttonBar.SelectedIndex = value;}
    }
	
	private void Start()
	{
		Init();
	}

	private void Init()
	{
		// Guards against subscribing twice, since Init runs from Start, Refresh and UpdateUI.
		if (!this.init)
		{
			init = true;
			buttonBar.OnSelectedHandler = this.OnSelectedHandler;
            AddEventHandler();
		}
	}

    private void OnEnable()
    {
        if (needRefresh)
        {
            UpdateUI();
        }
    }

    private void AddEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataRemoved += this.OnItemDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataCreated += this.OnItemDataChangeHandler;
        // Starting a drag resets moveDistance, so a later collapse scrolls nothing back.
        this.scrollView.onDragStarted += this.OnDragFinish;
        Oscillator.Instance.secondEvent += UpdateItemCd;
    }

    float moveDistance = 0;
    private void OnDragFinish()
    {
        this.moveDistance = 0;
    }

    /// <summary>
    /// A created or removed item triggers a rebuild when its category matches a tab, or for any
    /// item while the all tab is shown.
    /// </summary>
    private void OnItemDataChangeHandler(int item_id)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
        int catIndex = -1;
        for (int i = 0; i < SHOPITEM_CATEGORIES.Length; i++)
        {
            if (SHOPITEM_CATEGORIES[i] == itemInfo.Category)
            {
                catIndex = i;
                break;
            }
        }

        if (catIndex > -1 || buttonBar.SelectedIndex == 0)
        {
            if (UIManager.inst.IsTheCurrentDialog("ItemStore/ItemStoreDlg") && this.gameObject.activeSelf)
            {
                UpdateUI();
            }
            else
            {
                needRefresh = true;
            }
        }
    }

    private void RemoveEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataRemoved -= this.OnItemDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataCreated -= this.OnItemDataChangeHandler;
        this.scrollView.onDragStarted -= this.OnDragFinish;
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateItemCd;
        }
    }

    protected void UpdateItemCd(int delta)
    {
        foreach (var renderer in list) {
            // Unity's bool conversion skips rows whose objects have been destroyed.
            if (renderer)
            {
                renderer.UpdateItemCd(delta);
            }
        }
    }

    public void Dispose()
    {
        RemoveEventHandler();
        for (int i = 0; i < list.Count; i++) {
            list[i].Dispose();
        }
        pools.Clear();
        list.Clear();
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh()
    {
        Init();
        // Selects the first tab when none is selected.
        if (this.SelectedIndex == -1)
        {
            this.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Raises the selected handler event.
    /// </summary>
    /// <param name="index">Index.</param>
    private void OnSelectedHandler(int index)
    {
        // Clearing flag makes the rebuild reset the scroll position to the top for the new tab.
        this.flag = false;
        this.UpdateUI();
    }



    /// <summary>
    /// 清除
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < list.Count; i++) {
            list[i].Clear();
            list[i].gameObject.SetActive(false);
            // Reparenting under the scroll view keeps pooled rows out of the table's layout.
            this.list[i].transform.parent = scrollView.transform;
            this.pools.Push(this.list[i].gameObject);
        }
        this.list.Clear();
    }

    /// <summary>
    /// 更新显示
    /// </summary>
    private void UpdateUI()
    {
        Init();
        this.moveDistance = 0;
        this.Clear();
        List<ConsumableItemData> datas = new List<ConsumableItemData>();
        string category = SHOPITEM_CATEGORIES[this.SelectedIndex];
        foreach (var item in DB.DBManager.inst.DB_Item.Datas.Values) {
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item.internalId);
            if (itemInfo != null)
            {
                if (itemInfo.Category == category || this.SelectedIndex == 0)
                {
                    if (itemInfo.InStore)
                    {
                        ConsumableItemData d = new ConsumableItemData(item.internalId);
                        // The listed quantity excludes the frozen amount.
                        d.quantity = d.quantity - d.FreezeQuantity;
                       
                            datas.Add(d);
                            // Each sell-cooldown entry whose timestamp has not yet passed becomes
                            // a separate entry with its own quantity and cooldown time.
                            for (int i = 0; i < item.SellCooldownTimeList.Count; i++)
                            {
                                
                                if (NetServerTime.inst.ServerTimestamp <= item.SellCooldownTimeList[i].Key)
                                {
                                    ConsumableItemData sd = new ConsumableItemData(d.internalId);
                                    sd.quantity = item.SellCooldownTimeList[i].Value;
                                    sd.CurCooldownTime = item.SellCooldownTimeList[i].Key;
                                    datas.Add(sd);                                   
                                }
                            }
                    }
                }
            }
        }
        datas.Sort(new System.Comparison<ConsumableItemData>(CompareShopItem));
        // Items per row; for example, 10 entries make rows of 4, 4 and 2, since a full temp is
        // flushed when the next entry arrives and the remainder is flushed after the loop.
        int count = 4;

        List<ConsumableItemData> temp = new List<ConsumableItemData>();
        completeCount = 0;

        NGUITools.SetActive(empty.gameObject, datas.Count == 0);
        for (int i = 0; i < datas.Count; i++)
        {
            if (temp.Count < count)
            {
                temp.Add(datas[i]);
            }
            else
            {
                CreateItemGroup(temp);
                temp = new List<ConsumableItemData>();
                temp.Add(datas[i]);
            }
        }
        if (temp.Count != 0)
        {
            CreateItemGroup(temp);
        }
        table.Reposition();
        // The scroll adjustment runs after a 0.001 delay. The first rebuild after a tab change
        // resets to the top; later rebuilds keep their position and only pull the content back
        // within the panel. Exceptions in this callback are ignored.
        Utils.ExecuteInSecs(0.001f, ()=>{
            try{
                if (!flag)
                {
                    this.flag = true;
                    scrollView.ResetPosition();
                }
                else
                {
                    Bounds b = scrollView.bounds;
                    Vector3 o = scrollView.panel.CalculateConstrainOffset(b.min, b.max);
                    scrollView.MoveRelative(o);
                }
            }catch{
            }
        });
        this.needRefresh = false;
    }

    /// <summary>
    /// 创建一个Group
    /// </summary>
    /// <param name="datas">Datas.</param>
    private void CreateItemGroup(List<ConsumableItemData> datas)
    {
        GameObject go = null;
        // A popped row is reattached under the table; a new row is instantiated only when the pool
        // is empty.
        if (this.pools.Count > 0)
        {
            go = this.pools.Pop();
            go.transform.parent = this.table.transform;
        }
        if (go == null)
        {
            go = NGUITools.AddChild(table.gameObject, groupPrefab.gameObject);
        }
        ItemGroupRenderer instance = go.GetComponent<ItemGroupRenderer>();
        instance.OnOpenHandler = OnOpenHandler;
        this.list.Add(instance);
        // The row keeps the list passed in, which is why UpdateUI starts a new temp list after
        // each row.
        instance.SetData(datas);
        NGUITools.SetActive(go, true);
    }

    private void OnOpenHandler(ItemGroupRenderer item)
    {
        // Only the reporting row may stay open.
        for (int i = 0; i < this.list.Count; i++)
        {
            if (this.list[i] != item)
            {
                this.list[i].Close();
            }
        }
        table.repositionNow = true;
        this.table.Reposition();
        if (item.SelectedItemId > 0)
        {
            Vector4 bounds = scrollView.panel.finalClipRegion;
            var bod = NGUIMath.CalculateRelativeWidgetBounds(this.dragGO.transform, item.transform);
            // The clip height is rounded, made even, halved and reduced by the soft-clip softness;
            // for example, 801 becomes 800, giving 400 with no softness.
            int intViewSize = Mathf.RoundToInt(bounds.w);
            if ((intViewSize & 1) != 0) // If the size is odd
            {
                intViewSize -= 1;
            }
            float halfViewSize = intViewSize * 0.5f;
            halfViewSize = Mathf.Round(halfViewSize);
            if(scrollView.panel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                halfViewSize -= scrollView.panel.clipSoftness.y;
            }

            float viewSize = halfViewSize * 2;

            // f is the row's top edge relative to dragGO, offset by 537. With halfViewSize 400 the
            // threshold is -200; f = -260 gives m = 60, which moves by 60 when moveDistance is 0
            // and stores 60.
            float f = bod.max.y - 537f;
            if (f < -halfViewSize * 0.5f)
            {
                float m = -halfViewSize * 0.5f - f;
                scrollView.MoveRelative(new Vector3{ y = m - this.moveDistance});
                this.moveDistance = m - this.moveDistance;
            }
        }
        // Collapsing undoes the stored move and resets it.
        if(item.SelectedItemId < 0)
        {
            scrollView.MoveRelative(new Vector3
                {
                    y = -this.moveDistance
                });
            this.moveDistance = 0;
        }

    }

    void OnReposistion()
    {
        table.onReposition -= OnReposistion;
        scrollView.ResetPosition();
        scrollView.RestrictWithinBounds(true);
    }

	private int CompareShopItem(ConsumableItemData a, ConsumableItemData b)
	{
			ItemStaticInfo aInfo = ConfigManager.inst.DB_Items.GetItem(a.internalId);
			ItemStaticInfo bInfo = ConfigManager.inst.DB_Items.GetItem(b.internalId);
			// Lower Priority sorts first; List.Sort is not stable, so items with equal priorities
			// have no fixed order.
			return aInfo.Priority.CompareTo(bInfo.Priority);
	}
}
