/*
 * Lists the shop items of one item type in rows of two, each row a ShopItemGroupRenderer, plus a
 * detail icon for the item the player is viewing. SetData stores the type and calls Refresh, which
 * runs Init and then UpdateUI. UpdateUI rebuilds the row data sorted by Priority, reuses or
 * creates rows and hides the rest. Viewing an item fires OnItemSelected with its item id, shows
 * the detail icon and clears highlights in other rows. A purchase goes through OnBuyHandler, which
 * may ask for confirmation when the item changes the stronghold appearance, before the item bag's
 * buy-and-use call.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class ItemsForShop : MonoBehaviour
{
    /// <summary>
    /// Row index to the shop internal ids in that row. CreateDatas fills it with consecutive keys
    /// from 0, each holding one or two ids.
    /// </summary>
    private Dictionary<int, List<int>> datas = new Dictionary<int, List<int>>();
    private bool init;
    public IconGroup group;
    public UIScrollView scrollView;
    public UIGrid content;
    public ShopItemGroupRenderer groupPrefab;
    List<ShopItemGroupRenderer> groupList = new List<ShopItemGroupRenderer>();
    GameObjectPool pools = new GameObjectPool();
 
    public System.Action<int> OnItemSelected;
    public Icon shopItemDetail;
    private ItemBag.ItemType type;
    private int shopId;
    private int itemId;

	/// <summary>
	/// Prepares a row for reuse. A row still marked Selected loses its highlight and the detail
	/// icon is hidden; then the row gets the ids stored for its index, if there are any.
	/// </summary>
	private void InitGroup(GameObject go, int realIndex)
	{
		realIndex = Mathf.Abs(realIndex);
		ShopItemGroupRenderer item = go.GetComponent<ShopItemGroupRenderer>();
        item.OnCustomBuy = OnBuyHandler;
        if (item.Selected)
        {
            item.HideHightLight();
            NGUITools.SetActive(shopItemDetail.gameObject, false);
        }
        
		if (datas.ContainsKey(realIndex))
		{
			List<int> datasPart = datas[realIndex];
			item.SetData(datasPart.ToArray());
		}
   }

    /// <summary>
    /// Stores shopId for BuyAndUse, which takes no arguments because it is also the confirm
    /// button's callback. If the item's Param1 is set, it is compared with the city's current
    /// decoration: a different decoration warns with one text, and no decoration warns with the
    /// other. A matching decoration or an empty Param1 buys at once. Missing shop or item data does
    /// nothing.
    /// </summary>
    void OnBuyHandler(int shopId)
    {

        string cur_prefixStrongholdModel = PlayerData.inst.playerCityData.decoration;

        this.shopId = shopId;
        ShopStaticInfo data = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopId);
        if (data != null)
        {
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(data.Item_InternalId);
            if (itemInfo != null)
            {
                bool showWarn = false;
                string key = "stronghold_appearance_confirm_description";
                if (!string.IsNullOrEmpty(itemInfo.Param1))
                {
                    if (!string.IsNullOrEmpty(cur_prefixStrongholdModel))
                    {
                        if (cur_prefixStrongholdModel != itemInfo.Param1)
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
                    ShowWarn(result);
                }
                else
                {
                    BuyAndUse();
                }
            }
        }
    }

    private void ShowWarn(string content)
    {
        MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
        parameter.title = I2.Loc.ScriptLocalization.Get("id_uppercase_warning", true);
        parameter.content = content;
        parameter.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm", true);
        parameter.no = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel", true);
        parameter.yesCallback = BuyAndUse;
        parameter.noCallback = null;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
    }

    void BuyAndUse()
    {
        ItemBag.Instance.BuyAndUseShopItem(shopId, (bool ret, object arg) =>
        {
            if (ret)
            {
                string toast_cancel = I2.Loc.ScriptLocalization.Get("toast_stronghold_appearance_buy_success", true);
                UIManager.inst.toast.Show(toast_cancel, null, 4.0f);
            }
        });
    }

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Sets up the pool only once. Dispose clears the flag so a later Refresh sets it up again.
	/// </summary>
	void Init()
	{
		if (!init)
		{
			init = true;
			pools.Initialize(this.groupPrefab.gameObject, this.gameObject);
		}
	}

	public void Dispose()
	{
		this.group.Dispose();
		this.shopItemDetail.Dispose();
		init = false;
		pools.Clear();
	}

	void OnSelectedHandler(int index)
	{
		UpdateUI();
	}

	void Clear()
	{
		for(int i = 0; i < groupList.Count; i++)
		{
			groupList[i].Dispose();
		}
		groupList.Clear();
	}

	public void SetData(ItemBag.ItemType type)
	{
		this.type = type;
		Refresh();
	}

	/// <summary>
	/// OnSelectedHandler does not use the index passed here; the call only rebuilds the UI.
	/// </summary>
	public void Refresh()
	{
		Init();
		OnSelectedHandler(0);
	}

	void SetView()
	{
		NGUITools.SetActive(scrollView.gameObject, true);
	}

	void UpdateUI()
	{
		// Hidden on every rebuild; only OnViewShopItemDetail shows it again.
		NGUITools.SetActive(this.shopItemDetail.gameObject, false);
		CreateDatas();
		SetView();
		// Rows already created are reused and refilled on each update; missing rows are created
		// and rows beyond the current data are hidden.
		for (int i = 0; i < datas.Count; i++)
		{
			if (datas.ContainsKey(i))
			{
				ShopItemGroupRenderer item = i < groupList.Count ? groupList[i] : GetGroup();
				NGUITools.SetActive(item.gameObject, true);
				InitGroup(item.gameObject, i);
			}
		}
		for (int i = datas.Count; i < groupList.Count; i++)
		{
			NGUITools.SetActive(groupList[i].gameObject, false);
		}

		// The grid layout is applied before the scroll view is reset, and Utils.ExecuteInSecs
		// repeats the reset 0.01 seconds later.
		content.Reposition();
		scrollView.ResetPosition();
		Utils.ExecuteInSecs(0.01f, () =>
		{
			scrollView.ResetPosition();
        });
    }

	/// <summary>
	/// Creates a new row under the grid, wires its item viewing to OnViewShopItemDetail and appends
	/// it to groupList, so the row for index i is groupList[i].
	/// </summary>
	ShopItemGroupRenderer GetGroup()
	{
		GameObject go = NGUITools.AddChild(content.gameObject, groupPrefab.gameObject);
		ShopItemGroupRenderer item = go.GetComponent<ShopItemGroupRenderer>();
        item.OnSelectedHandler = this.OnViewShopItemDetail;

        groupList.Add(item);

        NGUITools.SetActive(go, true);

        return item;
	}
	/// <summary>
	/// Sets Selected to false on every icon in group except the one passed in.
	/// </summary>
	void OnSelectedHandler(ShopItemRenderer selected)
	{
		for (int i = 0; i < group.TotalIcons.Count; i++)
		{
            ShopItemRenderer icon = group.TotalIcons[i] as ShopItemRenderer;
			if (selected != icon)
			{
                
                icon.Selected = false;
			}
		}
	}

	/// <summary>
	/// The listener receives the item id, not the shop id, and is skipped when the shop entry is
	/// not found. Rows whose ids do not include shopId lose their highlight, so only the viewed row
	/// keeps one.
	/// </summary>
	void OnViewShopItemDetail(bool view, int shopId)
	{
        if (this.OnItemSelected != null) {
            ShopStaticInfo data = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopId);
            if (data != null)
                this.OnItemSelected(data.Item_InternalId);
        }
        NGUITools.SetActive(this.shopItemDetail.gameObject, view);
        this.shopItemDetail.FeedData(GetIconData(shopId));

        for (int i = 0; i < this.groupList.Count; i++)
        {
             if (!this.groupList[i].Contains(shopId))
            {
                this.groupList[i].HideHightLight();
            }
        }
    }
    /// <summary>
    /// Builds the icon for a shop entry: the item's image, the shop id as Data, and the name and
    /// description as contents 0 and 1.
    /// </summary>
    IconData GetIconData(int shopId)
    {
        ShopStaticInfo data = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopId);
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(data.Item_InternalId);
        IconData iconData = new IconData();
        iconData.image = itemInfo.ImagePath;
        iconData.Data = shopId;


        iconData.contents = new string[2];
        iconData.contents[0] = itemInfo.LocName;
        iconData.contents[1] = itemInfo.LocDescription;
        return iconData;
    }

	/// <summary>
	/// Pairs the items, sorted by ascending Priority, into rows. With 5 items, rows 0 and 1 get two
	/// ids each, and the odd count adds the last one-id list as row 2. With 4 items the new empty
	/// list is not added, and with 0 items there are no rows.
	/// </summary>
	void CreateDatas()
	{
		this.datas.Clear();
		List<ShopStaticInfo> items = ItemBag.Instance.GetCurrentSaleShopItems("shop", type);
        items.Sort(this.CompareShopItem);

		List<int> datas = new List<int>();
		int index =0;
		for(int i = 0; i < items.Count; i++)
		{
            if (datas.Count < 2)
            {
                datas.Add(items[i].internalId);
                if (datas.Count == 2)
                {
                    this.datas.Add(index, datas);
                    index++;
                    datas = new List<int>();
                }
            }
		}
        if (items.Count % 2 > 0)
        {
            this.datas.Add(index, datas);
        }
	}
    /// <summary>
    /// Takes the same sorted items as CreateDatas and turns them into a flat list of icon data.
    /// </summary>
    List<IconData> GetIconDatas()
    {
        List<ShopStaticInfo> items = ItemBag.Instance.GetCurrentSaleShopItems("shop", type);
        items.Sort(this.CompareShopItem);
        List<IconData> data = new List<IconData>();
        for (int i = 0; i < items.Count; i++)
        {
            data.Add(GetIconData(items[i].internalId));
        }
        return data;
    }
	/// <summary>
	/// Sorts in ascending order of Priority, so lower values come first.
	/// </summary>
	int CompareShopItem(ShopStaticInfo a, ShopStaticInfo b)
	{
        return a.Priority.CompareTo(b.Priority);
    }
}
