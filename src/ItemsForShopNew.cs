/*
 * Lists the shop items of one item type as a flat list, one ShopItemRenderer per shop entry,
 * sorted by Priority. SetData stores the type and Refresh rebuilds the list: renderers in
 * groupList are reused, more are created as needed and the rest are hidden. Selecting a renderer
 * deselects the others and fires OnItemSelected with the item id of its shop entry. Every purchase
 * goes through a confirmation box before the item bag's buy-and-use request.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class ItemsForShopNew : MonoBehaviour
{
    /// <summary>
    /// Shop internal ids in display order; groupList[i] shows datas[i].
    /// </summary>
    private List<int> datas = new List<int>();
    private bool init;

    public ShopItemRenderer ItemPrefab;
    public UIScrollView scrollView;
    public UIGrid content;

    List<ShopItemRenderer> groupList = new List<ShopItemRenderer>();
    GameObjectPool pools = new GameObjectPool();
 
    public System.Action<int> OnItemSelected;
    private ItemBag.ItemType type;
    private int shopId;

	private void InitGroup(GameObject go, int realIndex)
	{
		realIndex = Mathf.Abs(realIndex);
        ShopItemRenderer item = go.GetComponent<ShopItemRenderer>();
    }

    /// <summary>
    /// Stores shopId for BuyAndUse, the confirm callback. The confirmation opens whether or not the
    /// stronghold check matches. If Param1 is set and differs from a non-empty current decoration,
    /// the check only swaps the text to the stronghold appearance one. Missing shop or item data
    /// opens nothing.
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
                string key = "item_confirm_buy_&_use_description";

                if (!string.IsNullOrEmpty(itemInfo.Param1))
                {
                    if (!string.IsNullOrEmpty(cur_prefixStrongholdModel) && cur_prefixStrongholdModel != itemInfo.Param1)
                    {
                        key = "stronghold_appearance_confirm_description";
                        showWarn = true;
                    }
                }

                string result = I2.Loc.ScriptLocalization.Get(key, true);
                ShowWarn(result);
            }
        }
    }

    /// <summary>
    /// An empty or omitted title falls back to the localized warning title.
    /// </summary>
    private void ShowWarn(string content, string title = "")
    {
        MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
        if(string.IsNullOrEmpty(title))
        {
            title = I2.Loc.ScriptLocalization.Get("id_uppercase_warning", true);
        }
        parameter.title = title;

        parameter.content = content;
        parameter.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm", true);
        parameter.no = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel", true);
        parameter.yesCallback = BuyAndUse;
        parameter.noCallback = null;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
    }

    /// <summary>
    /// Uses the shopId stored by OnBuyHandler. The toast shows only when the request reports
    /// success.
    /// </summary>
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
	/// Sets up the pool once. Dispose clears the flag so the pool can be set up again.
	/// </summary>
	void Init()
	{
		if (!init)
		{
			init = true;
			pools.Initialize(this.ItemPrefab.gameObject, this.gameObject);
		}
	}

	public void Dispose()
	{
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
		CreateDatas();
		SetView();
		// Existing renderers are refilled, unselected, on every update; extra ones are created as
		// needed and surplus ones are hidden.
		for (int i = 0; i < datas.Count; i++)
		{
            // Callbacks are assigned again on reused renderers too, so every renderer, new or
            // reused, points at this list.
            ShopItemRenderer item = i < groupList.Count ? groupList[i] : GetGroup();
            item.OnCustomBuy = OnBuyHandler;
            item.OnSelectedHandler = this.OnSelectedHandler;
            NGUITools.SetActive(item.gameObject, true);
            item.Selected = false;

            item.FeedData(GetIconData(datas[i]));
            
        }
		for (int i = datas.Count; i < groupList.Count; i++)
		{
			NGUITools.SetActive(groupList[i].gameObject, false);
		}

		content.Reposition();
		scrollView.ResetPosition();
		Utils.ExecuteInSecs(0.01f, () => {
			scrollView.ResetPosition();
		});
    }

	/// <summary>
	/// New renderers are appended so that each one's position in groupList matches its index in
	/// datas.
	/// </summary>
	ShopItemRenderer GetGroup()
	{
		GameObject go = NGUITools.AddChild(content.gameObject, ItemPrefab.gameObject);

        ShopItemRenderer item = go.GetComponent<ShopItemRenderer>();        
        groupList.Add(item);
        
        NGUITools.SetActive(go, true);

        return item;
	}
	/// <summary>
	/// Handles a selection from a renderer: every other renderer is set unselected, then the
	/// selected one's Shop_ID is looked up to report its item id.
	/// </summary>
	void OnSelectedHandler(ShopItemRenderer selected)
	{
		for (int i = 0; i < groupList.Count; i++)
		{
            ShopItemRenderer icon = groupList[i] as ShopItemRenderer;
			if (selected != icon)
			{
                icon.Selected = false;
			}
		}

        ShopStaticInfo data = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(selected.Shop_ID);
        if (this.OnItemSelected != null) {
            this.OnItemSelected(data.Item_InternalId);
        }
        
    }

    /// <summary>
    /// Icon content for one shop entry: the item's image, the shop id as Data, and the name and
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
	/// Refills datas with the internal ids of the current type's on-sale items, sorted by ascending
	/// Priority, one id per renderer.
	/// </summary>
	void CreateDatas()
	{
		datas.Clear();
		List<ShopStaticInfo> items = ItemBag.Instance.GetCurrentSaleShopItems("shop", type);
        items.Sort(this.CompareShopItem);

		int index =0;
		for(int i = 0; i < items.Count; i++)
		{
            datas.Add(items[i].internalId);
		}
	}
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
	/// Ascending by Priority. List.Sort is not stable, so entries with equal Priority have no fixed
	/// order.
	/// </summary>
	int CompareShopItem(ShopStaticInfo a, ShopStaticInfo b)
	{
        return a.Priority.CompareTo(b.Priority);
    }
}
