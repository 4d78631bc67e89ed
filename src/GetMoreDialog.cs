/*
 * Shows a scrollable list of shop entries picked by a filter that callers pass to UpdateData, with
 * one pooled ShopItemUI per entry and the views grouped by item id. OnOpen sets up the pool and
 * subscribes to item and user data events, and OnClose unsubscribes them. OnHide returns every
 * view to the pool. A change or removal of an item refreshes only the views of that item id, and a
 * user update for the local player rewrites the gold label. Clicking an entry opens the
 * buy-and-use popup for it.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;

public class GetMoreDialog : Dialog
{
	[SerializeField]
	private UILabel m_Gold;
	[SerializeField]
	private UIScrollView m_ScrollView;
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private GameObject m_ItemRoot;
	[SerializeField]
	private GameObject m_Renderer;
	private GameObjectPool m_ItemPool = new GameObjectPool();

	/// <summary>
	/// Maps an item internal id to every view that shows a shop entry for that item. Several shop
	/// entries can share one item, so each key holds a list.
	/// </summary>
	private Dictionary<int, List<ShopItemUI>> m_ItemDict = new Dictionary<int, List<ShopItemUI>>();

	/// <summary>
	/// Filter used by UpdateData: it returns true to show the shop entry, and extra is passed
	/// through unchanged from the caller.
	/// </summary>
	protected delegate bool CompareMethod(ShopStaticInfo shopInfo, object extra);

    /// <summary>
    /// When true, each entry's location depends on whether the player holds none of the item. When
    /// false, every entry gets SwitchLocation(true).
    /// </summary>
    public virtual bool CanBuyAndUse() {
        return true;
    }    
    
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
    }

	public void OnAddGoldClicked()
	{
		Utils.PopUpCommingSoon();
	}

	public void OnCloseClicked()
	{
		UIManager.inst.BackToPreDlg ();
	}

	/// <summary>
	/// ClearData releases all current views first. Then each on-sale shop entry that passes compare
	/// gets a pooled view, in the order the item bag returns them.
	/// </summary>
	protected void UpdateData(CompareMethod compare, object extra)
	{
		ClearData();
		CityData cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);

		List<ShopStaticInfo> items = ItemBag.Instance.GetCurrentSaleShopItems("shop");
		foreach(ShopStaticInfo item in items)
		{
			if(compare(item, extra))
			{
					GameObject go = m_ItemPool.AddChild(m_Grid.gameObject);
					go.SetActive(true);
					ShopItemUI shellItem = go.GetComponent<ShopItemUI>();
					shellItem.SetShopStaticInfo(item);
					// For example, a held count of 3 gives SwitchLocation(false), and a count of 0
					// gives SwitchLocation(true).
					if (CanBuyAndUse()) {
						var count = ItemBag.Instance.GetItemCount (item.Item_InternalId);
						shellItem.SwitchLocation (count == 0);
					} else {
						shellItem.SwitchLocation (true);
					}
					shellItem.onItemClicked = OnItemClicked;

					// Appends to the id's existing list. If TryGetValue found none, list stays
					// null, so a new list is created, registered and filled.
					List<ShopItemUI> list = null; 
					if(m_ItemDict.TryGetValue(item.Item_InternalId, out list))
					{
						list.Add(shellItem);
					}

					if(list == null)
					{
						list = new List<ShopItemUI>();
						m_ItemDict.Add(item.Item_InternalId, list);
						list.Add(shellItem);
					}
			}
		}

		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
        // 强制刷新scrollview，解决可能出现的item显示不了问题
        m_ScrollView.gameObject.SetActive(false);
        m_ScrollView.gameObject.SetActive(true);
    }

    private void ClearData()
	{
		// Deactivates, clears and releases every view back to the pool, then empties the
		// dictionary so OnItemDataUpdated never refreshes released views.
		foreach(List<ShopItemUI> list in m_ItemDict.Values)
		{
			foreach(ShopItemUI item in list)
			{
				item.gameObject.SetActive(false);
				item.Clear();
				m_ItemPool.Release(item.gameObject);
			}
		}
		m_ItemDict.Clear();
	}

	/// <summary>
	/// Handles both change and removal events for an item id, and ignores ids with no view shown.
	/// Each view reloads its shop data by shop ID from config before its location is worked out
	/// again.
	/// </summary>
	private void OnItemDataUpdated(int itemId)
	{
		List<ShopItemUI> items = null;
		m_ItemDict.TryGetValue(itemId, out items);
		if(items != null)
		{
			foreach(var item in items)
			{
				var info = ConfigManager.inst.DB_Shop.GetShopData(item.ShopStaticInfo.ID);
				item.SetShopStaticInfo(info);
			if (CanBuyAndUse()) {
				int total = ItemBag.Instance.GetItemCount (info.Item_InternalId);
						item.SwitchLocation(total == 0);
					} else {
						item.SwitchLocation (true);
			}
			}
		}
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		ClearData();
	}

	private void OnItemClicked(ShopItemUI shopItemUI)
	{
		
		
		StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer parameter = new StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer();
		parameter.shopStaticInfo = shopItemUI.ShopStaticInfo;
		UIManager.inst.OpenPopup("BuyAndUsePopup", parameter);
	}

	private void OnUserDataUpdate(long uid)
	{
		if(uid == PlayerData.inst.uid)
		{
			UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
			m_Gold.text = Utils.FormatThousands (userData.currency.gold.ToString ());
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

		m_ItemPool.Initialize(m_Renderer, m_ItemRoot);
		DBManager.inst.DB_Item.onDataChanged += OnItemDataUpdated;
		DBManager.inst.DB_Item.onDataRemoved += OnItemDataUpdated;
		DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
		// Called once directly so the gold label is filled before any update event arrives.
		OnUserDataUpdate(PlayerData.inst.uid);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
		DBManager.inst.DB_Item.onDataChanged -= OnItemDataUpdated;
		DBManager.inst.DB_Item.onDataRemoved -= OnItemDataUpdated;
		DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
    }
}
