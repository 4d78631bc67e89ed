/*
 * Fills the store tab for one day. Each configured sale item gets a pooled store renderer with its
 * limit, price, discount and remaining count. The background is then sized to fit, and the day is
 * passed on to the reward panel. SetData does nothing for an unchanged day. Dispose releases the
 * rows, clears the pool, resets the day and disposes the reward panel.
 */
using DB;
using UI;
using UnityEngine;
using System.Collections.Generic;

public class SevenDaysStoreDetail : MonoBehaviour 
{
	public SevenDaysStoreItemRenderer itemPrefab;
	
	public SevenDaysRewardDetail rewards;
	
	private bool init;
	
	public UIScrollView scrollView;
	public UIGrid grid;
	
	private int _day;
	private bool _init = false;

	public UISprite background;

	private GameObjectPool pools = new GameObjectPool();
	private GameObjectPool _pool = new GameObjectPool();
	private List<SevenDaysStoreItemRenderer> _items = new List<SevenDaysStoreItemRenderer>();
	
	private int defaultHeight = 673;
	private int itemHeight = 388;
	
	public void SetData(int day)
	{
		if (_day == day)
		{
			return;
		}
		_day = day;
		
		Clear();
		
		SevenDayRewardInfo info = ConfigManager.inst.DB_SevenDayRewards.GetRewardInfo(_day);
		int count = info.SaleItemList.Count;
		for (int i = 0; i < count; i++)
		{
			SevenDaysStoreItemRenderer item = GetItem();
			SaleItemData data = new SaleItemData();
			int itemID = info.SaleItemList[i];
			data.ItemId = itemID;
			// SaleItems, Prices and Discounts are looked up by item id, so each id in SaleItemList
			// needs an entry in all three.
			data.MaxCount = info.SaleItems[itemID];
			data.Price = info.Prices[itemID];
			data.Discount = info.Discounts[itemID];
			
			data.Remain = DBManager.inst.DB_SevenDays.GetSaleItemDataRemain(_day, itemID, data.MaxCount);
			
			item.SetData(_day, data);
			NGUITools.SetActive(item.gameObject, false);
			NGUITools.SetActive(item.gameObject, true);
		}
		
		// Two items fit per row. Example: 5 items make 3 rows, so 388*3+70 = 1234. 1 item makes
		// 458, which is raised to the 673 minimum.
		int row = Mathf.CeilToInt(count * 0.5f);
		int backHeight = Mathf.RoundToInt(itemHeight * (float)row) + 70;
		if (backHeight < defaultHeight)
		{
			backHeight = defaultHeight;
		}
		background.height = backHeight;
		
		grid.Reposition();
		scrollView.ResetPosition();
		
		// The reward panel is filled for the same day as the store.
		rewards.SetData(day);
	}
	
	private SevenDaysStoreItemRenderer GetItem()
	{
		if (!_init)
		{
			_init = true;
			_pool.Initialize(itemPrefab.gameObject,gameObject);
		}
		var go = _pool.AddChild(grid.gameObject);
		var item = go.GetComponent<SevenDaysStoreItemRenderer>();
		NGUITools.SetActive(go, true);
		_items.Add(item);
		return item;
	}
	
	private void Clear()
	{
		for (int i = 0; i < _items.Count; i++)
		{
			_pool.Release(_items[i].gameObject);
		}
		_items.Clear();
	}
	
	public void Dispose()
	{
		Clear();
		_pool.Clear();
		_init = false;
		_day = 0;
		rewards.Dispose();
	}
	
	public void Hide()
	{
		
	}
	
	private void Expired()
	{
		
	}
}
