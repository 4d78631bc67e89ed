/*
 * Shows a dialog that lists steel items. Each refresh clears the grid, takes the steel items from
 * ItemBag, sorts held items first and then by Value, and adds one ShortCutItemRenderer per item.
 * An item on sale gets one renderer per current shop offer; otherwise it appears only if the
 * player holds some. Renderers come from a pool seeded with itemPrefab in Awake and are keyed by
 * item internal id in m_ItemList. OnOpen subscribes to item change and removal events, which
 * rebuild the list without scrolling back, and OnClose clears the list and unsubscribes, so opens
 * and closes must pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;

public class SteelItemsDlg : Dialog
{
	public ShortCutItemRenderer itemPrefab;

    public UILabel title;
	public UIGrid grid;
	public UIScrollView scrollView;

	private GameObject m_ItemRoot;
	/// <summary>
	/// The key is the item's internal id, which keeps an item from appearing twice and lets Clear
	/// return every renderer to the pool.
	/// </summary>
	private Dictionary<int, ShortCutItemRenderer> m_ItemList = new Dictionary<int, ShortCutItemRenderer>();
	private GameObjectPool m_Pool = new GameObjectPool();

	private void Awake()
	{
		m_ItemRoot = gameObject;
		// itemPrefab must be assigned in the scene, because the pool is seeded from it here before
		// any refresh runs.
		m_Pool.Initialize(itemPrefab.gameObject, m_ItemRoot);
	}

	public void OnBackBtPress()
	{
		UIManager.inst.BackToPreDlg();
	}

	public void OnCloseBackBtPress()
	{
		UIManager.inst.CloseDlg();
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);

		DB.DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
		DB.DBManager.inst.DB_Item.onDataRemoved += OnItemDataChanged;
	}

	public override void  OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		UpdateUI();
	}
	
	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Clear();

		DB.DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
		DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemDataChanged;
	}

	private void UpdateUI(bool needResetposition = true)
	{
		Clear();
		// The scroll view stays hidden while children are added, and ResetTable shows it again
		// after the grid repositions.
		scrollView.gameObject.SetActive(false);

		List<ItemStaticInfo> items = ItemBag.Instance.GetSteelItems();
		// For example, a held item with Value 5 sorts before an unheld item with Value 1, and two
		// held items with Values 3 and 7 sort 3 then 7.
		items.Sort(CompareItem);
		for (int i = 0; i < items.Count; ++i)
		{
			ItemStaticInfo itemInfo = items[i];
			// Shop offers take priority over the held count, so an item on sale is listed through
			// its offers even when the player holds none.
			List<ShopStaticInfo> shopList = ItemBag.Instance.GetCurrentSaleShopItemsByItem_InternalId(itemInfo.internalId);
			if (shopList.Count > 0)
			{
				CreateItemByShopInfoList(shopList);
			}
			else
			{
				int count = ItemBag.Instance.GetItemCount(itemInfo.internalId);
				if (count > 0)
				{
					CreateItemByItemInfo(itemInfo);
				}
			}
		}

        title.text = I2.Loc.ScriptLocalization.Get("id_uppercase_steel", true);

		ResetTable(needResetposition);
	}

	/// <summary>
	/// Held-versus-empty decides first, and Value ascending breaks ties within each group.
	/// </summary>
	private int CompareItem(ItemStaticInfo a, ItemStaticInfo b)
	{
        float v_a = a.Value;
        float v_b = b.Value;
		int countA = ItemBag.Instance.GetItemCount(a.internalId);
		int countB = ItemBag.Instance.GetItemCount(b.internalId);
		if (countA > 0 && countB == 0)
		{
			return -1;
		}
		if (countA == 0 && countB > 0)
		{
			return 1;
		}

        return v_a.CompareTo(v_b);
	}

	private void ResetTable(bool needResetposition = true)
	{
		scrollView.gameObject.SetActive(true);
		grid.Reposition();
		if (needResetposition)
		{
			scrollView.ResetPosition();
		}
	}
	
	void OnRepositionHandler()
	{
		grid.onReposition -= OnRepositionHandler;
		scrollView.ResetPosition();
	}

	private void CreateItemByShopInfoList(List<ShopStaticInfo> shopList)
	{
		foreach (ShopStaticInfo info in shopList)
		{
			// Several offers of the same item collapse into the first one, because the key is the
			// item's internal id rather than the shop entry's id.
			if (!m_ItemList.ContainsKey(info.Item_InternalId))
			{
				// The prefab is switched on only around the pool call and switched off again
				// afterward, which leaves the template itself hidden.
				itemPrefab.gameObject.SetActive(true);
				GameObject obj = m_Pool.AddChild(grid.gameObject);
				ShortCutItemRenderer item = NGUITools.AddMissingComponent<ShortCutItemRenderer>(obj);
				// The renderer is bound to the shop entry's id here, not the item's id.
				item.SetShopItemData(info.internalId);
				itemPrefab.gameObject.SetActive(false);

				m_ItemList.Add(info.Item_InternalId, item);
			}
		}
	}

	private void CreateItemByItemInfo(ItemStaticInfo itemInfo)
	{
		if (!m_ItemList.ContainsKey(itemInfo.internalId))
		{
			itemPrefab.gameObject.SetActive(true);
			GameObject obj = m_Pool.AddChild(grid.gameObject);
			ShortCutItemRenderer item = NGUITools.AddMissingComponent<ShortCutItemRenderer>(obj);
			item.SetItemData(itemInfo.internalId);
			itemPrefab.gameObject.SetActive(false);

			m_ItemList.Add(itemInfo.internalId, item);
		}
	}

	/// <summary>
	/// item_id is ignored: any change rebuilds the whole list, and passing false keeps the current
	/// scroll position.
	/// </summary>
	private void OnItemDataChanged(int item_id)
	{
        UpdateUI(false);
	}

	private void Clear()
	{
		// Each renderer is hidden, disposed and returned to the pool before the map is emptied.
		foreach (ShortCutItemRenderer item in m_ItemList.Values)
		{
			item.gameObject.SetActive(false);
			item.Dispose();

			m_Pool.Release(item.gameObject);
		}

		m_ItemList.Clear();
	}
}
