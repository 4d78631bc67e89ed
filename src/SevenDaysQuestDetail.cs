/*
 * Fills a scrolling grid with one pooled quest renderer per quest configured for a day. SetData
 * releases the previous rows to the pool before building new ones. Dispose releases them, clears
 * the pool and resets the day, so the next SetData rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class SevenDaysQuestDetail : MonoBehaviour 
{
	public UIScrollView scrollView;
	public UIGrid grid;
	
	public SevenDaysQuestRenderer itemPrefab;

	private int _day;
	private bool _init = false;
	private GameObjectPool _pool = new GameObjectPool();
	private List<SevenDaysQuestRenderer> _items = new List<SevenDaysQuestRenderer>();
	
	public void SetData(int day)
	{
		// _day starts at 0, so the first real day always builds; the same day again does nothing.
		if (_day == day)
		{
			return;
		}
		_day = day;
		
		List<SevenDayQuestInfo> quests = ConfigManager.inst.SevenDayQuests.GetDataByDay(day);
		Clear();
		for (int i = 0; i < quests.Count; i++)
		{
			SevenDaysQuestRenderer item = GetItem();
			item.SetData(quests[i].internalId);
			// Turning the row off and on again runs its OnDisable and OnEnable, which drop and
			// re-add its data-change subscription.
			NGUITools.SetActive(item.gameObject, false);
			NGUITools.SetActive(item.gameObject, true);
		}
		
		grid.Reposition();
		scrollView.ResetPosition();
	}
	
	private SevenDaysQuestRenderer GetItem()
	{
		// The pool is set up once, when the first item is requested.
		if (!_init)
		{
			_init = true;
			_pool.Initialize(itemPrefab.gameObject,gameObject);
		}
		var go = _pool.AddChild(grid.gameObject);
		var item = go.GetComponent<SevenDaysQuestRenderer>();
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
	}
	
	public void Hide()
	{
		
	}
}
