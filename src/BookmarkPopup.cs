/*
 * Lists the player's bookmarks in a scrollable grid, filtered by category tabs. OnShow subscribes
 * to DB_Bookmark's remove and update events, sets up the row pool and turns on the first tab. Tab
 * changes reach OnToggleValueChanged, which rebuilds the rows with UpdateData. OnHide
 * unsubscribes, releases every row and clears the pool. m_ItemDict is the shared state that maps
 * each shown bookmark's coordinate to its pooled BookmarkItemRenderer, so the event handlers can
 * find and refresh or release single rows.
 */
using System.Collections.Generic;
using UI;
using DB;
using UnityEngine;
public class BookmarkPopup : Popup
{
    public const string TOAST = "toast_bookmark_success";

    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public UIToggle[] m_Categories;

    public GameObject m_ItemPrefab;
    public GameObject m_ItemRoot;
    public GameObject m_Tip;

    /// <summary>
    /// Keyed by coordinate, so every bookmark shown in one tab needs a distinct coordinate;
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<Coordinate, BookmarkItemRenderer> m_ItemDict = new Dictionary<Coordinate, BookmarkItemRenderer>();
    private GameObjectPool m_ItemPool = new GameObjectPool();

    /// <summary>
    /// Tab index 0 shows all bookmarks, and 1–3 show types 0–2; -1 means nothing is built yet.
    /// </summary>
    private int m_SelectedIndex = -1;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        DBManager.inst.DB_Bookmark.onDataReomve += OnBookmarkDataRemove;
        DBManager.inst.DB_Bookmark.onDataUpdated += OnBookmarkDataUpdated;
        m_ItemPool.Initialize(m_ItemPrefab, m_ItemRoot);
        // Resetting to -1 makes the first tab count as a change in OnToggleValueChanged, so the
        // list is rebuilt on every show.
        m_SelectedIndex = -1;
        m_Categories[0].Set(true);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DBManager.inst.DB_Bookmark.onDataReomve -= OnBookmarkDataRemove;
        DBManager.inst.DB_Bookmark.onDataUpdated -= OnBookmarkDataUpdated;
        ClearData();
        m_ItemPool.Clear();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnToggleValueChanged()
    {
        int index = GetSelectedIndex();
        // Rebuilds only when the active tab really changed. Toggles can report while switching, so
        // the same tab is not rebuilt twice.
        if (index != m_SelectedIndex)
        {
            m_SelectedIndex = index;
            UpdateData(m_SelectedIndex);
        }
    }

    private int GetSelectedIndex()
    {
        for (int i = 0; i < m_Categories.Length; i++)
        {
            if (m_Categories[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    private void ClearData()
    {
		// Each row is hidden and handed back to the pool before the map is cleared, so rows are
		// reused rather than destroyed.
		foreach(var kv in m_ItemDict)
        {
            var go = kv.Value.gameObject;
            go.SetActive(false);
            m_ItemPool.Release(go);
        }
        m_ItemDict.Clear();
    }

    private void UpdateTip()
    {
        // The empty-list tip shows only when no row is displayed in the current tab.
        m_Tip.SetActive(m_ItemDict.Count == 0);
    }

    private void UpdateData(int index)
    {
        // Each rebuild starts from an empty grid and walks every bookmark in the DB, keeping those
        // that pass CanShow for the selected tab.
        ClearData();
        foreach (var data in DBManager.inst.DB_Bookmark.data.Values)
        {
            if (!CanShow(m_SelectedIndex, data))
            {
                continue;
            }

            var child = CreateItemRenderer(index, data);
            m_ItemDict.Add(data.coordinate, child);
        }
        UpdateTip();
        Reposition();
    }

    private void OnBookmarkDataRemove(DB.Bookmark bookmark)
    {
        BookmarkItemRenderer renderer = null;
        // A bookmark filtered out by the current tab has no row, so there is nothing to release.
        if (!m_ItemDict.TryGetValue(bookmark.coordinate, out renderer))
        {
            return;
        }
        // The row leaves the map before it is released, keeping m_ItemDict in step with the grid's
        // active children.
        m_ItemDict.Remove(bookmark.coordinate);

        var child = renderer.gameObject;
        child.SetActive(false);
        m_ItemPool.Release(child);

        UpdateTip();
        Reposition();
    }

    private void OnBookmarkDataUpdated(DB.Bookmark bookmark)
    {
        BookmarkItemRenderer renderer;
        // Only existing rows are refreshed; a bookmark with no row is not added here, even if its
        // new type now matches the tab.
        if (m_ItemDict.TryGetValue(bookmark.coordinate, out renderer))
        {
            renderer.UpdateUI();
        }
        UpdateTip();
    }

    private BookmarkItemRenderer CreateItemRenderer(int index, DB.Bookmark bookmark)
    {
        var child = m_ItemPool.AddChild(m_Grid.gameObject);
        child.SetActive(true);
        var renderer = child.GetComponent<BookmarkItemRenderer>();
        renderer.SetData(bookmark);
        return renderer;
    }

    private void Reposition()
    {
        // Sorting is set to the custom comparer on each reposition so rows are ordered by creation
        // time.
        m_Grid.sorting = UIGrid.Sorting.Custom;
        m_Grid.onCustomSort = Compare;
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();

        // Turning the scroll view off and on again makes Unity run its disable and enable handling
        // after the grid has changed.
        m_ScrollView.gameObject.SetActive(false);
        m_ScrollView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Orders newer bookmarks first by subtracting ctimes. For example, x.ctime 100 and y.ctime 200
    /// give 100, which is positive, so x sorts after y.
    /// </summary>
    private static int Compare(Transform x, Transform y)
    {
		var xRenderer = x.GetComponent<BookmarkItemRenderer>();
		var yRenderer = y.GetComponent<BookmarkItemRenderer>();
		return (int)(yRenderer.Bookmark.ctime - xRenderer.Bookmark.ctime);
    }

    /// <summary>
    /// Tab 0 accepts every bookmark. Tab 1 accepts type 0, tab 2 type 1 and tab 3 type 2. Any other
    /// index accepts none.
    /// </summary>
    private bool CanShow(int index, DB.Bookmark bookmark)
    {
        if (index == 0)
        {
            return true;
        }
        else if (index == 1)
        {
			if (bookmark.type == 0)
            {
                return true;
            }
        }
        else if (index == 2)
        {
            if (bookmark.type == 1)
            {
                return true;
            }
        }
        else if (index == 3)
        {
            if (bookmark.type == 2)
            {
                return true;
            }
        }
        return false;
    }
}
