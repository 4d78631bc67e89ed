/*
 * Shows a list of item rows, either the player's inventory or the shop as chosen by the location
 * toggles, filtered by the category toggles. Each refresh goes through SwitchCategory, which reads
 * both toggle groups, and then UpdateUI, which returns every current row to the pool and rebuilds
 * the list. m_ItemDict maps an item internal id to the rows that show it, so item data events
 * update or drop only those rows. Event handlers are added in OnShow and removed in OnHide or on
 * the close button. OnCreate must initialize the pool before any row is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class ItemStore : Dialog {
	
	/// <summary>
	/// Location toggle index of the inventory tab. Any other index is treated as the shop, where
	/// rows can be bought.
	/// </summary>
	const int INVENTORY = 0;
	
	public UIGrid grid;
	public UIScrollView scroll;	
	public GameObject itemTemplate;
	public UILabel goldVal;
	
	public UIToggle[] locationToggles;
	public UIToggle[] categoryToggles;
	
	public GameObject itemRoot;
	
	private bool			m_Initialized = false;
	/// <summary>
	/// Indexed by category toggle position, so categoryToggles must not have more entries than this
	/// array. Index 4 is intercepted in SwitchCategory.
	/// </summary>
	private string[] 		SHOPITEM_CATEGORIES = {"general", "resources", "speed up", "combat", "treasure"};
	/// <summary>
	/// Keyed by item internal id. One id can map to several rows, for example two shop entries that
	/// sell the same item.
	/// </summary>
	Dictionary<int, List<ShopItemUI>> m_ItemDict = new Dictionary<int, List<ShopItemUI>>();
	private GameObjectPool 	m_ItemPool = new GameObjectPool();
	/// <summary>
	/// Last category index that was actually shown, and -1 until the first accepted switch.
	/// SetSelectedTroggle uses it to restore the toggles when a category is refused.
	/// </summary>
	private int selectedIndex = -1;
	
	public static Color ZeroColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static Color NonZeroColor = new Color(0.9294117647f, 0.7647058824f, 0.0117647058824f, 1f);
	
	/// <summary>
	/// Runs once per instance, so the pool knows its template and parent before UpdateUI asks it
	/// for rows.
	/// </summary>
	private void Init()
	{
		if(!m_Initialized)
		{
			m_ItemPool.Initialize(itemTemplate, itemRoot);
			m_Initialized = true;
		}
		
	}
	
	/// <summary>
	/// Removing a delegate that is not attached does nothing for C# events, so calling this from
	/// both OnHide and OnCloseButtonClick causes no error.
	/// </summary>
	private void RemoveEventHandler()
	{
		DBManager.inst.DB_Item.onDataChanged -= OnItemDataUpdated;
		DBManager.inst.DB_Item.onDataRemoved -= OnItemDataRemoved;
		DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
		ItemBag.Instance.OnCurrentSaleShopItemUpdate -= Refresh;
	}
	
	public void BuyMoreGold()
	{
		Utils.PopUpCommingSoon(); 
	}
	
	private void AddEventHandler()
	{
		DBManager.inst.DB_Item.onDataChanged += OnItemDataUpdated;
		DBManager.inst.DB_Item.onDataRemoved += OnItemDataRemoved;
		DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
		ItemBag.Instance.OnCurrentSaleShopItemUpdate += Refresh;
	}
	
	/// <summary>
	/// Raised when the sale shop item list changes, and rebuilds the current category from scratch.
	/// </summary>
	private void Refresh()
	{
		SwitchCategory();
	}
	
	/// <summary>
	/// Rows built from a shop entry reload that entry's shop config by ID. Rows built from owned
	/// data reload the consumable record. Ids with no rows are ignored.
	/// </summary>
	private void OnItemDataUpdated(int itemId)
	{
		List<ShopItemUI> itemUIList = null;
		m_ItemDict.TryGetValue(itemId, out itemUIList);
		if(itemUIList != null)
		{
			foreach(ShopItemUI itemUI in itemUIList)
			{
				if(itemUI.ShopStaticInfo != null)
				{
					ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData(itemUI.ShopStaticInfo.ID);
					itemUI.SetShopStaticInfo(info);
				}
				else
				{
					DB.ConsumableItemData data = DBManager.inst.DB_Item.Get(itemId);
					itemUI.SetItemData(data);
				}
			}
		}
	}
	
	private void OnItemDataRemoved(int itemId)
	{
		// In the inventory view a removed item loses its rows: they are hidden, cleared, returned
		// to the pool, and the grid is laid out again. In the shop view the rows stay and are only
		// refreshed.
		int locationIndex = GetLocationIndex();
		if(locationIndex == INVENTORY)
		{
			List<ShopItemUI> itemUIList = null;
			m_ItemDict.TryGetValue(itemId, out itemUIList);
			if(itemUIList != null)
			{
				foreach(ShopItemUI itemUI in itemUIList)
				{
					itemUI.gameObject.SetActive(false);
					itemUI.Clear();
					m_ItemPool.Release(itemUI.gameObject);
				}
				m_ItemDict.Remove(itemId);
			}
			
			grid.Reposition();
		}
		else
		{
			OnItemDataUpdated(itemId);
		}	
	}
	
	public void OnCloseButtonClick()
	{
		// The inventory view closes the dialog outright, and the shop view goes back to the
		// previous dialog. In both cases the rows and handlers are released afterwards.
		int locationIndex = GetLocationIndex();
		if(locationIndex == INVENTORY)
		{
			UIManager.inst.CloseDlg();
		}
		else
		{
			UIManager.inst.BackToPreDlg();
		}
		ClearData();
		RemoveEventHandler();
	}
	
	/// <summary>
	/// Reads the location and category from the toggles, which also recolors their labels, and then
	/// rebuilds the list. The treasure category is refused: a popup is shown and the toggles go
	/// back to the last accepted category, leaving the list unchanged.
	/// </summary>
	private void SwitchCategory()
	{
		int locationIndex = GetLocationIndex();
		int categoryIndex = GetCategoryIndex();
		
		string category = SHOPITEM_CATEGORIES[categoryIndex];
		if (category == "treasure")
		{
			Utils.PopUpCommingSoon();
			this.SetSelectedTroggle();
			return;
		}
		
		selectedIndex = categoryIndex;
		UpdateUI(category, (locationIndex == INVENTORY));
	}
	
	private void SetButtonLabelColor(GameObject go, Color color)
	{
		UILabel label = go.GetComponentInChildren<UILabel>();
		if(label != null)
		{
			label.color = color;
		}
	}
	
	/// <summary>
	/// Turns every category toggle off with the normal label color. It then selects selectedIndex
	/// with the highlight color if that index is valid. With -1, all toggles stay off.
	/// </summary>
	private void SetSelectedTroggle()
	{
		Color getLabelColor = new Color(0.8117647f, 0.8117647f, 0.8117647f, 1.0f);
		Color normalLabelColor = new Color(0.61960784313725494f, 0.61960784313725494f, 0.61960784313725494f, 1.0f);
		for (int i = 0; i < this.categoryToggles.Length; i++)
		{
			this.categoryToggles[i].Set(false);
			SetButtonLabelColor(categoryToggles[i].gameObject, normalLabelColor);
		}
		
		if (this.categoryToggles.Length > this.selectedIndex && this.selectedIndex > -1)
		{
			this.categoryToggles[this.selectedIndex].Set (true);
			SetButtonLabelColor(categoryToggles[this.selectedIndex].gameObject, getLabelColor);
		}
	}
	
	/// <summary>
	/// Releases all rows, then adds the category's shop entries sorted by priority. When owned is
	/// true, only entries with a positive GetShopStaticQuanlity count are kept, and owned items
	/// that are not sold in the shop are appended if their category matches. The scroll view stays
	/// hidden until a callback 0.1 seconds later repositions the grid and resets the scroll.
	/// </summary>
	private void UpdateUI(string category, bool owned)
	{
		ClearData();
		
		scroll.gameObject.SetActive(false);
		DB.CityData city = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);
		List<ShopStaticInfo> itemInfos = ItemBag.Instance.GetCurrentSaleShopItems("shop", category);
		itemInfos.Sort(CompareShopItem);
		foreach(ShopStaticInfo info in itemInfos)
		{
			int quality = ItemBag.Instance.GetShopStaticQuanlity(info.ID);
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(info.Item_InternalId);
			
			if(!owned || quality > 0)
			{
				GameObject newOne = m_ItemPool.AddChild(grid.gameObject); 
				newOne.SetActive(true);
				ShopItemUI itemUI = newOne.GetComponent<ShopItemUI>();
				itemUI.SetShopStaticInfo(info);
				itemUI.onItemClicked = OnItemClicked;
				// Receives true in the shop view and false in the inventory view.
				itemUI.SwitchLocation(!owned);
				
				//为了使滚动ItemUI的时候刷新列表
				UIDragScrollView[] uidragScrollView = newOne.GetComponentsInChildren<UIDragScrollView>(true);
				int length = uidragScrollView.Length;
				for(int i = 0; i < length; ++i)
				{
					uidragScrollView[i].scrollView = scroll;
				}
				
				// Appends to the existing list for this item id, or creates and registers a new
				// list when TryGetValue found none.
				List<ShopItemUI> itemUIList = null;
				if(m_ItemDict.TryGetValue(itemInfo.internalId, out itemUIList))
				{
					itemUIList.Add(itemUI);
				}
			
				if(itemUIList == null)
				{
					itemUIList = new List<ShopItemUI>();
					m_ItemDict.Add(itemInfo.internalId, itemUIList);
					itemUIList.Add(itemUI);
				}
			}
		}
		
		if(owned)
		{
			// Owned items that have no shop entry. Those outside the current category are skipped
			// below.
			List<DB.ConsumableItemData> itemDatas = ItemBag.Instance.GetItemsNoInShop(ItemBag.ItemType.Invalid);
			for(int i = 0; i < itemDatas.Count; i++)
			{
				DB.ConsumableItemData itemData = itemDatas[i];
				ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemData.internalId);
				if (itemInfo.Category != category)
					continue;
				
				GameObject newOne = m_ItemPool.AddChild(grid.gameObject); 
				newOne.SetActive(true);
				ShopItemUI itemUI = newOne.GetComponent<ShopItemUI>();
				itemUI.SetItemData(itemData);
				itemUI.SwitchLocation(!owned);
				
				//为了使滚动ItemUI的时候刷新列表
				UIDragScrollView[] uidragScrollView = newOne.GetComponentsInChildren<UIDragScrollView>(true);
				int length = uidragScrollView.Length;
				for(int j = 0; j < length; ++j)
				{
					uidragScrollView[j].scrollView = scroll;
				}
				
				List<ShopItemUI> itemUIList = null;
				if(m_ItemDict.TryGetValue(itemData.internalId, out itemUIList))
				{
					itemUIList.Add(itemUI);
				}
				
				if(itemUIList == null)
				{
					itemUIList = new List<ShopItemUI>();
					m_ItemDict.Add(itemData.internalId, itemUIList);
					itemUIList.Add(itemUI);
				}
			}
		}
		
		Utils.ExecuteInSecs(0.1f, delegate() {
				scroll.gameObject.SetActive(true);
            	grid.Reposition();
				scroll.ResetPosition();                
           	});
	}
	
	/// <summary>
	/// Orders by ascending Priority. Equal priorities compare as 0, and List.Sort is not stable, so
	/// their relative order is not fixed.
	/// </summary>
	private int CompareShopItem(ShopStaticInfo a, ShopStaticInfo b)
	{
		if (a.Priority == b.Priority)
			return 0;
		else if (a.Priority > b.Priority)
			return 1;
		return -1;
	}
	
	/// <summary>
	/// Treasure rows do nothing. For other rows, only the shop view opens the buy-and-use popup for
	/// the row's shop entry, and clicks in the inventory view are ignored.
	/// </summary>
	private void OnItemClicked(ShopItemUI itemUI)
	{
		if (itemUI.GetCategory().ToString().Equals("treasure"))
			return;
		
		int locationIndex = GetLocationIndex();
		//只有购物中心才能购买
		if(locationIndex != INVENTORY)
		{
			StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer parma = new StoreBuyAndUseDialog.StoreBuyAndUseDialogParamer();
			parma.shopStaticInfo = itemUI.ShopStaticInfo;
			UIManager.inst.OpenPopup("BuyAndUsePopup", parma);
		}
	}
	
	/// <summary>
	/// Hides, clears and returns every row to the pool, then empties m_ItemDict. UpdateUI calls
	/// this first so old rows do not stay in the grid.
	/// </summary>
	private void ClearData()
	{
		foreach(List<ShopItemUI> itemUIList in m_ItemDict.Values)
		{
			foreach(ShopItemUI itemUI in itemUIList)
			{
				itemUI.gameObject.SetActive(false);
				itemUI.Clear();
				m_ItemPool.Release(itemUI.gameObject);
			}
		}
		
		m_ItemDict.Clear();
	}
	
	/// <summary>
	/// Forces the inventory location (toggle 0) and the given category, then rebuilds the list.
	/// index must be within categoryToggles.
	/// </summary>
	private void SetSelectIndex(int index)
	{
		foreach(UIToggle toggle in locationToggles)
		{
			toggle.Set(false);
		}
		
		foreach(UIToggle toggle in categoryToggles)
		{
			toggle.Set(false);
		}
		
		locationToggles[0].value = true;
		categoryToggles[index].value = true;
		SwitchCategory();
	}
	
	/// <summary>
	/// Returns the index of the checked location toggle, or 0 if none is checked; if several are
	/// checked, the last one wins. As a side effect it recolors every label, so each call also
	/// refreshes how the tabs look.
	/// </summary>
	private int GetLocationIndex()
	{
		Color getLabelColor = new Color(225.0f / 255.0f, 215.0f / 255.0f, 0.8088889f, 1.0f);
		Color normalLabelColor = new Color(141.0f / 255.0f, 134.0f / 255.0f, 116.0f / 255.0f, 1.0f);
		int locationIndex = 0;
		for(int i = 0; i < locationToggles.Length; ++i)
		{
			if(locationToggles[i].value)
			{
				locationIndex = i;
				SetButtonLabelColor(locationToggles[i].gameObject, getLabelColor);
			}
			else
			{
				SetButtonLabelColor(locationToggles[i].gameObject, normalLabelColor);
			}
		}
		
		return locationIndex;
	}
	
	/// <summary>
	/// Uses the same scan as GetLocationIndex, applied to the category toggles with their own pair
	/// of label colors.
	/// </summary>
	private int GetCategoryIndex()
	{
		Color getLabelColor = new Color(0.8117647f, 0.8117647f, 0.8117647f, 1.0f);
		Color normalLabelColor = new Color(0.61960784313725494f, 0.61960784313725494f, 0.61960784313725494f, 1.0f);
		int categoryIndex = 0;
		Color tmpColor = normalLabelColor;
		for(int i = 0; i < categoryToggles.Length; ++i)
		{
			if(categoryToggles[i].value)
			{
				categoryIndex = i;
				tmpColor = getLabelColor;
			}
			else 
			{
				tmpColor = normalLabelColor;
			}
			
			SetButtonLabelColor(categoryToggles[i].gameObject, tmpColor);
		}
		
		return categoryIndex;
	}
	
	/// <summary>
	/// Only updates for the local player change the displayed gold, which is formatted with
	/// thousands separators.
	/// </summary>
	private void OnUserDataUpdate(long uid)
	{
		if(uid == PlayerData.inst.uid)
		{
			DB.UserData user = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
			goldVal.text = Utils.FormatThousands(user.currency.gold.ToString());
		}
	}
	
	public override void OnCreate(UIControler.UIParameter orgParam) 
	{
		base.OnCreate(orgParam);
		Init();
	}
		
	/// <summary>
	/// Subscribes to events, starts the item bag time sync that OnClose stops, shows the gold, and
	/// then selects the category from Parameter.index, or 0 when no Parameter is given.
	/// </summary>
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		AddEventHandler();
		
		Parameter parameter = orgParam as Parameter;
		ItemBag.Instance.StartSyncTime();
		OnUserDataUpdate(PlayerData.inst.uid);
		if(null != parameter)
			SetSelectIndex(parameter.index);
		else
			SetSelectIndex(0);
	}
	
	/// <summary>
	/// Rows are released to the pool before the pool itself is cleared.
	/// </summary>
	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		ClearData();
		m_ItemPool.Clear();
		RemoveEventHandler();
	}
	
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		OnUserDataUpdate(PlayerData.inst.uid);
	}
	
	/// <summary>
	/// Unchecks every toggle, so the next OnShow starts from the state that SetSelectIndex sets.
	/// </summary>
	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		foreach(UIToggle toggle in locationToggles)
		{
			toggle.value = false;
		}
		
		foreach(UIToggle toggle in categoryToggles)
		{
			toggle.value = false;
		}
		
		ItemBag.Instance.StopSyncTime();
	}
	
	/// <summary>
	/// index chooses the category toggle that is selected when the dialog is shown.
	/// </summary>
	public class Parameter : Dialog.DialogParameter {
		public int index;
	}
}
