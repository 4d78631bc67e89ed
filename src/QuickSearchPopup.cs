/*
 * Popup listing nearby monsters and GVE tiles in two tabs. OnShow resets the pool and tab state
 * and sends one map:findNearbyMonster request; its callback decodes the reply into
 * m_SearchedResults and draws tab 0. Each redraw clears the pooled rows, sorts results by level,
 * and creates a row, keyed by location, for every entry of the tab's type: 9 for tab 0, 15 for tab
 * 1. A per-tab tip appears once the reply is in and the tab has nothing to list. OnHide discards
 * the results and rows.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using DB;

public class QuickSearchPopup : Popup
{	
	// 檢視物件
	public UIScrollView m_ScrollView;
	public UIGrid m_Grid;
    public UIToggle[] m_Categories;
	public GameObject[] m_Tips; 
	public GameObject m_ItemPrefab;
	public GameObject m_ItemRoot;

	// 執行期間使用的結構
	private int m_SelectedIndex = -1;
	/// <summary>
	/// Rows keyed by map location; Dictionary.Add throws on a duplicate location.
	/// </summary>
	private Dictionary<Coordinate, QuickSearchItemRenderer> m_ItemDict = new Dictionary<Coordinate, QuickSearchItemRenderer>();
	private List<QuickSearchResultDB> m_SearchedResults = new List<QuickSearchResultDB>();
	private GameObjectPool m_ItemPool = new GameObjectPool();
	/// <summary>
	/// Per-draw tallies of type 9 and type 15 results, reset by ClearData and used to decide
	/// whether the empty-tab tip is shown.
	/// </summary>
	private int m_GveNum;
	private int m_MonsterNum;
	/// <summary>
	/// False until the server reply is decoded, so the empty tips stay hidden while the request is
	/// pending.
	/// </summary>
	private bool isSearchedDataReady = false;
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
        base.OnShow(orgParam);
		m_ItemPool.Initialize(m_ItemPrefab, m_ItemRoot);
        m_SelectedIndex = -1;
        isSearchedDataReady = false;
        m_Categories[0].Set(true);
        ClearTabPageInfo();
        GetSearchedResults();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
	{
        base.OnHide(orgParam);
		m_SearchedResults.Clear();
        ClearData();
    }
    
    public void OnToggleValueChanged()
    {
        int index = GetSelectedIndex();
        // Events where the checked tab is unchanged, or none is checked, are ignored, so only a
        // real tab switch redraws.
        if (index != m_SelectedIndex && index >= 0)
        {
            m_SelectedIndex = index;
            UpdateTabPageInfo(m_SelectedIndex);
        }
    }
    
    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    /// <summary>
    /// Returns the first checked toggle's index, or -1 when none is checked.
    /// </summary>
    int GetSelectedIndex()
    {
        for (int i = 0; i < m_Categories.Length; i++)
        {
            if (m_Categories[i].value)
                return i;
        }
        return -1;
    }
	
	private void GetSearchedResults()
	{
		// Only the success branch does anything, so a failed request leaves the list empty and no
		// tip is shown.
		MessageHub.inst.GetPortByAction("map:findNearbyMonster").SendRequest(null, (ret, data) =>
		{
			if (ret)
			{
				// The response is expected to be an ArrayList of entries. Each is decoded and
				// appended to an emptied list, so results from an earlier request do not stay.
				var arrList = data as System.Collections.ArrayList;
				m_SearchedResults.Clear();
				
				for (int i = 0; i < arrList.Count; i++)
				{
					QuickSearchResultDB searchResult = new QuickSearchResultDB();
					searchResult.Decode(arrList[i]);
					m_SearchedResults.Add(searchResult);
				}
				
				isSearchedDataReady = true;
				
				// 伺服器資料收到後, Layout讀取時必須重新刷新一次
                UpdateTabPageInfo(0);
			}
		}, true);
	}
    
    private void UpdateTabPageInfo(int selectedIndex)
    {
        // Clearing first also resets the tallies, so the counts below cover only this draw.
        ClearTabPageInfo();
        
        // 讓 list 為從最低等級的順序出現
        m_SearchedResults.Sort((QuickSearchResultDB a, QuickSearchResultDB b) =>
			{
				// The sort reorders m_SearchedResults in place, and List.Sort is not stable, so
				// results with equal levels may change order between redraws.
				return a.resource_level.CompareTo(b.resource_level);
			}
        );

        for (int i = 0; i < m_SearchedResults.Count; i++)
        {
			ShowSearchedResultItems(selectedIndex, m_SearchedResults[i]);
			
			// Tallies count every result of each type, not only the rows shown, so the empty check
			// below can test either tab.
			if (m_SearchedResults[i].resource_type == 9)
			{
				++m_MonsterNum;
			}
			else if (m_SearchedResults[i].resource_type == 15)
			{
				++m_GveNum;
			}
        }
        
        // Example: on tab 1 with three monsters and no GVE tiles, m_GveNum is 0, so once data is
        // ready the tab 1 tip is shown.
        if (m_SearchedResults.Count == 0 || (m_MonsterNum <= 0 && selectedIndex == 0) || (m_GveNum <= 0 && selectedIndex == 1)) 
        {
			if (isSearchedDataReady)
			{
				// 如果伺服器回傳的資料為<沒有發現怪物>或是<沒有發現禁地>
				UpdateTipInfo(selectedIndex);
			}
        }

        Reposition();
    }

    private void ClearTabPageInfo()
    {
        for (int i = 0; i < m_Tips.Length; i++)
        {
            m_Tips[i].gameObject.SetActive(false);
        }
        ClearData();
    }

    private void UpdateTipInfo(int selectedIndex)
    {
        // Rejects -1 and indexes past the tab count; m_Tips is indexed by the same tab index.
        if (selectedIndex < m_Categories.Length && selectedIndex >= 0)
        {
            m_Tips[selectedIndex].gameObject.SetActive(true);
        }
    }

    private void ShowSearchedResultItems(int selectedIndex, QuickSearchResultDB sr)
    {
        if (CanItemShow(selectedIndex, sr))
        {
            QuickSearchItemRenderer item = CreateItemRenderer(selectedIndex, sr);
            m_ItemDict.Add(sr.location, item);
        }
    }

    private QuickSearchItemRenderer CreateItemRenderer(int index, QuickSearchResultDB sr)
    {
        // Rows come from the pool set up in OnShow and are parented under the grid.
        GameObject go = m_ItemPool.AddChild(m_Grid.gameObject);
		go.SetActive(true);
        QuickSearchItemRenderer item = go.GetComponent<QuickSearchItemRenderer>();

        item.SetData(index, sr);

        return item;
    }

    private bool CanItemShow(int selectedIndex, QuickSearchResultDB searchedResult)
    {
        // Tab 0 lists resource_type 9 and tab 1 lists resource_type 15; results of any other type
        // are never shown.
        if ((selectedIndex == 0 && searchedResult.resource_type == 9) || (selectedIndex == 1 && searchedResult.resource_type == 15))
        {
            return true;
        }
        return false;
    }

    private void Reposition()
    {
		// Lays out the new rows immediately and resets the scroll offset before the scroll view
		// object is cycled off and on.
		m_Grid.repositionNow = true;
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
		m_ScrollView.gameObject.SetActive(false);
		m_ScrollView.gameObject.SetActive(true);
    }

    private void ClearData()
    {
		// Every tracked row is hidden and released to the pool before the dictionary and pool are
		// emptied.
		foreach (KeyValuePair<Coordinate, QuickSearchItemRenderer> render in m_ItemDict)
		{
			GameObject go = render.Value.gameObject;
			go.SetActive(false);
			m_ItemPool.Release(go);
		}
		
		m_ItemDict.Clear();
		m_ItemPool.Clear();
		m_MonsterNum = 0;
		m_GveNum = 0;
    }
}
