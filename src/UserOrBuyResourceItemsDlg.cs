/*
 * Dialog that lists resource items for the tab chosen on a button bar (food, wood, ore, silver)
 * and shows the city's resource totals and the player's gold. Opening it sets up the object pool
 * and the event handlers once, fills the resource labels and selects the requested tab. The bar's
 * selection and the item create and remove events rebuild the list in UpdateUI. That rebuild
 * returns every row to the pool, recomputes the owned item ids and the on-sale shop rows in
 * CreateData, and takes a pooled ShortCutItemRenderer for each one, with owned items first.
 * Closing disposes the rows, empties the pool and detaches the handlers.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class UserOrBuyResourceItemsDlg : Dialog
{
    public UIButtonBar bar;
    public UIScrollView scroll;
    public GameObject itemRoot;
    public UIGrid grid;
    /// <summary>
    /// Reads and writes the button bar's index. CreateData uses it to pick the type from
    /// SHOPITEM_TYPE, so 2 selects ore.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            return bar.SelectedIndex;
        }
        set
        {
            bar.SelectedIndex = value;
        }
    }
    /// <summary>
    /// Set by Init and cleared by RemoveEventHandler, so each open attaches the pool and handlers
    /// only once.
    /// </summary>
    private bool init = false;

	public UILabel gold;
	public ShortCutItemRenderer itemPrefab;
    public UILabel food;
    public UILabel food1;
    public UILabel wood;
    public UILabel wood1;
    public UILabel silver;
    public UILabel silver1;
    public UILabel ore;
    public UILabel ore1;

    /// <summary>
    /// Pool built from itemPrefab under itemRoot. GetItem takes rows from it and Clear returns
    /// them.
    /// </summary>
    private GameObjectPool pools = new GameObjectPool();

    /// <summary>
    /// Order must match the bar's tabs, because SelectedIndex indexes straight into this array.
    /// </summary>
    ItemBag.ItemType[] SHOPITEM_TYPE = new ItemBag.ItemType[] { ItemBag.ItemType.food, ItemBag.ItemType.wood, ItemBag.ItemType.ore, ItemBag.ItemType.silver };

    /// <summary>
    /// Rows currently shown, kept so Clear can dispose each one and return it to the pool.
    /// </summary>
    List<ShortCutItemRenderer> lists = new List<ShortCutItemRenderer>();
    /// <summary>
    /// On-sale shop rows for the current tab, with rows whose item count is above zero first.
    /// </summary>
    List<ShopStaticInfo> datas = new List<ShopStaticInfo>();
    /// <summary>
    /// Owned item ids for the current tab, in ascending Priority order.
    /// </summary>
    List<int> items = new List<int>();

    public class Parameter : Dialog.DialogParameter
    {
        public int selectedIndex;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

		// Runs before anything can build the list, because GetItem takes rows from the pool that
		// Init sets up.
		Init();

        // orgParam is expected to be a Parameter, and its selectedIndex picks the starting tab.
        Parameter p = orgParam as Parameter;

        DB.CityData data = PlayerData.inst.playerCityData;
        // The gold label is filled in UpdateUI from the host player's currency, not from this
        // call.
        OnResourcesUpdated((long)data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD),
                           (long)data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD),
                           (long)data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER),
                           (long)data.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE),
                           PlayerData.inst.userData.currency.gold);

        SelectedIndex = p.selectedIndex;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);  
		// Rows are disposed and returned before the pool itself is cleared, and only then are the
		// handlers detached.
		Clear();
		pools.Clear();
		RemoveEventHandler();
    }

	private void Init()
	{
		if (!init)
		{
			init = true;

			pools.Initialize(itemPrefab.gameObject, itemRoot);
			AddEventHandler();
		}
	}

    void OnButtonBarSelected(int index)
    {
        UpdateUI();
    }

    void AddEventHandler()
    {
        DB.DBManager.inst.DB_Item.onDataCreated += OnDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataRemoved += OnDataChangeHandler;
        bar.OnSelectedHandler += OnButtonBarSelected;
        // Without a CityManager, the resource labels are filled only when the dialog opens.
        if (CityManager.inst != null)
        {
            CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
        }        
    }

    void OnResourcesUpdated(long food, long wood, long silver, long ore, long gold)
    {
        SetFood(food);
        SetWood(wood);
        SetSilver(silver);
        SetOre(ore);
    }

    void SetFood(long food)
    {
        // Each resource has two labels that show the same short-formatted number.
        this.food.text = Utils.FormatShortThousandsLong(food);
        food1.text = Utils.FormatShortThousandsLong(food);
    }

    void SetWood(long food)
    {
        wood.text = Utils.FormatShortThousandsLong(food);
        wood1.text = Utils.FormatShortThousandsLong(food);
    }

    void SetSilver(long food)
    {
        silver.text = Utils.FormatShortThousandsLong(food);
        silver1.text = Utils.FormatShortThousandsLong(food);
    }

    void SetOre(long food)
    {
        ore.text = Utils.FormatShortThousandsLong(food);
        ore1.text = Utils.FormatShortThousandsLong(food);
    }

    void Clear()
    {
        for(int i=0; i<lists.Count; i++)
        {
            // Dispose detaches the row's DB handlers before its object goes back to the pool.
            lists[i].Dispose();
            pools.Release(lists[i].gameObject);
        }

        lists.Clear();
    }

    void RemoveEventHandler()
    {
        init = false;
        DB.DBManager.inst.DB_Item.onDataCreated -= OnDataChangeHandler;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnDataChangeHandler;
		bar.OnSelectedHandler -= OnButtonBarSelected;
        if (CityManager.inst != null)
        {
            CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
        }
    }

    void OnDataChangeHandler(int id)
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        // Refreshes the gold label, then rebuilds the rows: owned item ids first, shop rows after,
        // and finally the grid is repositioned.
        gold.text = PlayerData.inst.hostPlayer.Currency.ToString();
        Clear();
        CreateData();
        // The scroll view is hidden during the rebuild and shown again after a 0.001 s delay with
        // its position reset.
        scroll.gameObject.SetActive(false);
        for (int i=0; i<items.Count; i++)
        {
            ShortCutItemRenderer render = GetItem();
            render.SetItemData(items[i]);       
        }
        for (int i = 0; i < datas.Count; i++)
        {
            ShortCutItemRenderer render = GetItem();
            render.SetShopItemData(datas[i].internalId);
        }
        grid.repositionNow = true;
        grid.Reposition();
        Utils.ExecuteInSecs(0.001f, () => {
            scroll.gameObject.SetActive(true);
            scroll.ResetPosition();
        });
    }

    ShortCutItemRenderer GetItem()
    {
        GameObject tempObj = pools.AddChild(grid.gameObject);
        ShortCutItemRenderer render = tempObj.GetComponent<ShortCutItemRenderer>();
        NGUITools.SetActive(tempObj, true);
        lists.Add(render);
        return render;
    }

    void InitGameObject(GameObject go, int wrapIndex, int realIndex)
    {     
        ShortCutItemRenderer com = go.GetComponent<ShortCutItemRenderer>();

        // A negative index is mirrored to a positive one. An index past the end of datas leaves
        // the row unchanged.
        realIndex = Mathf.Abs(realIndex);

        if (realIndex < datas.Count)
        {
            com.SetShopItemData(datas[realIndex].internalId);
        }
    }

    void CreateData()
    {
        datas.Clear();
        // Only the "resources" category of the "shop" sale list is considered.
        string shopCategory = "resources";
        ItemBag.ItemType iType = SHOPITEM_TYPE[SelectedIndex];

        List<ShopStaticInfo> onSales = ItemBag.Instance.GetCurrentSaleShopItems("shop", shopCategory);
        List<ShopStaticInfo> normalDatas = new List<ShopStaticInfo>();
        List<ShopStaticInfo> surplusDatas = new List<ShopStaticInfo>();
        List<ItemStaticInfo> itemStaticList = new List<ItemStaticInfo>();

        //first get all own item
        foreach (DB.ConsumableItemData data in DB.DBManager.inst.DB_Item.Datas.Values)
        {
            // Keeps every item record the player holds whose static type matches the selected tab.
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(data.internalId);
            if (null != info && info.Type == iType)
            {
                itemStaticList.Add(info);
            }
        }
        // sort own item
        itemStaticList.Sort(CompareItem);
        // items receives the owned ids in the order set by the Priority sort.
        items.Clear();
        for(int i=0; i<itemStaticList.Count; i++)
        {
            items.Add(itemStaticList[i].internalId);
        }

        for (int i = 0; i < onSales.Count; i++)
        {
            ShopStaticInfo info = onSales[i];
			if (info != null) {
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem (info.Item_InternalId);
				// Shop rows whose item already appears among the owned rows are skipped, so each
				// item is listed only once.
				if (itemInfo != null && items.IndexOf(itemInfo.internalId) > -1) {
                    continue;
                }
				if (itemInfo != null && itemInfo.Type == iType) {
					int count = ItemBag.Instance.GetItemCount (itemInfo.internalId);
					// The remaining matching rows are split by whether ItemBag reports any units.
					// Each group is sorted by Priority, and the group with units goes first in
					// datas.
					if (count > 0) {
							surplusDatas.Add (info);

					} else {
							normalDatas.Add (info);

					}
				}
			}
        }
        surplusDatas.Sort(CompareShopItem);
        normalDatas.Sort(CompareShopItem);

        for (int i = 0; i < surplusDatas.Count; i++)
        {
            datas.Add(surplusDatas[i]);
        }
        for (int i = 0; i < normalDatas.Count; i++)
        {
            datas.Add(normalDatas[i]);
        }        
    }

    public void OnAddGoldHandler()
    {
        Utils.ShowIAPStore();
    }

    /// <summary>
    /// Ascending by Priority, so lower values are listed first.
    /// </summary>
    int CompareItem(ItemStaticInfo a, ItemStaticInfo b)
    {
        return a.Priority.CompareTo(b.Priority);
    }

    int CompareShopItem(ShopStaticInfo a, ShopStaticInfo b)
    {
        return a.Priority.CompareTo(b.Priority);
    }
}
