/*
 * Shows the casino's shop items for one of two tabs, each backed by one shop category. OnOpen
 * attaches the tab handler and then shows the requested tab, either directly or by changing the
 * selection. ShowItems clears the grid, fetches the category's items on sale, sorts them by
 * priority and adds one renderer per item. OnClose detaches the handler and destroys the
 * renderers. The _items list holds every renderer that is alive, so Clear can remove them all.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// The casino's store: a tab of talus (wheel spins, shop category "casino1") and a tab of cards
/// (card flips, "casino2"), each listing the items on sale with their owned count and use or buy
/// button. Opens on the tab its parameter names.
/// </summary>
public class CasinoStoreDlg : Dialog
{
    /// <summary>
    /// The enum values are indexes into both SHOP_CATEGORIES and the tab bar.
    /// </summary>
    public enum DisplayType
    {
        Talus = 0,
        Card = 1,
    }

    public class Parameter : DialogParameter
    {
        public int displayType;
    }

    private static readonly string[] SHOP_CATEGORIES = { "casino1", "casino2" };

    public UIButtonBar tabs;
    public UIGrid grid;
    public UIScrollView scrollView;
    public CasinoPropsItemRenderer itemPrefab;

    private readonly List<CasinoPropsItemRenderer> _items = new List<CasinoPropsItemRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        // With no parameter, the Talus tab opens.
        int displayType = param != null ? param.displayType : (int)DisplayType.Talus;
        tabs.OnSelectedHandler += OnTabSelected;
        // If the tab is already selected, the items are shown directly. Otherwise the selection
        // changes after the handler is attached, so OnTabSelected can pick it up.
        if (tabs.SelectedIndex == displayType)
            ShowItems(displayType);
        else
            tabs.SelectedIndex = displayType;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Detaching on close keeps handlers from stacking when the dialog opens again.
        tabs.OnSelectedHandler -= OnTabSelected;
        Clear();
    }

    public void OnBackBtnPressed()
    {
        UIManager.inst.CloseDlg();
    }

    private void OnTabSelected(int index)
    {
        ShowItems(index);
    }

    private void ShowItems(int displayType)
    {
        Clear();
        // An out-of-range index leaves the grid empty, because Clear has already run.
        if (displayType < 0 || displayType >= SHOP_CATEGORIES.Length)
            return;
        List<ShopStaticInfo> shopItems = ItemBag.Instance.GetCurrentSaleShopItems("shop", SHOP_CATEGORIES[displayType]);
        // Sorts by ascending Priority, so lower values are listed first.
        shopItems.Sort((a, b) => a.Priority.CompareTo(b.Priority));
        for (int i = 0; i < shopItems.Count; i++)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
            NGUITools.SetActive(go, true);
            CasinoPropsItemRenderer item = go.GetComponent<CasinoPropsItemRenderer>();
            item.SetShopItemData(shopItems[i].internalId);
            _items.Add(item);
        }
        // The grid is repositioned and the scroll reset only once, after all items are added.
        grid.Reposition();
        scrollView.ResetPosition();
    }

    private void Clear()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].Dispose();
            _items[i].gameObject.SetActive(false);
            // Items are detached before Destroy because Unity destroys objects only at the end of
            // the frame, so the grid no longer counts them in the meantime.
            _items[i].transform.parent = null;
            Destroy(_items[i].gameObject);
        }
        _items.Clear();
    }
}
