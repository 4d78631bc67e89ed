/*
 * Rebuilds the shelf list from the exchange hall table each time UpdateUI runs, listing only goods
 * with a positive bag count. Rows come from a pool, and ClearShelfGoodData returns each shown row
 * to it first, so rows are reused across refreshes instead of piling up. A row's click opens the
 * sell popup for its item, and that popup's success callback raises OnShelfGoodSuccessed for the
 * owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tab's list of goods the player can put on the shelf: the trading hall's goods (rows of
/// ConfigManager.DB_ExchangeHall) the bag holds. Clicking one opens the sell popup; a sale raises
/// OnShelfGoodSuccessed.
/// </summary>
public class TradingHallShelfGoodView : MonoBehaviour
{
    [SerializeField]
    private UIScrollView _shelfScrollView;
    [SerializeField]
    private UIGrid _shelfGrid;
    [SerializeField]
    private GameObject _shelfItemPrefab;
    [SerializeField]
    private GameObject _noGood2Show;

    public event Action OnShelfGoodSuccessed;

    private readonly List<GameObject> _items = new List<GameObject>();

    private GameObjectPool _itemPool = new GameObjectPool();

    private bool _poolReady;

    /// <summary>
    /// Lists the goods again; with updateData the list scrolls back to its start.
    /// </summary>
    public void UpdateUI(bool updateData)
    {
        ClearShelfGoodData();
        // The pool is initialized with the prefab and grid only on the first UpdateUI.
        if (!_poolReady)
        {
            _poolReady = true;
            _itemPool.Initialize(_shelfItemPrefab, _shelfGrid.gameObject);
        }
        foreach (ExchangeHallInfo info in ConfigManager.inst.DB_ExchangeHall.GetExchangeHallInfoList())
        {
            if (ItemBag.Instance.GetItemCount(info.itemId) <= 0)
                continue;
            GameObject go = _itemPool.AddChild(_shelfGrid.gameObject);
            go.SetActive(true);
            ItemIconRenderer icon = go.GetComponent<ItemIconRenderer>();
            if (icon != null)
                icon.SetData(info.itemId);
            // The id is copied into a local each iteration so each row's click delegate keeps its
            // own item.
            int itemId = info.itemId;
            UIButton button = go.GetComponent<UIButton>();
            // EventDelegate.Set replaces the row's earlier handlers. A pooled row reused for
            // another good therefore opens only the new item.
            if (button != null)
                EventDelegate.Set(button.onClick, delegate() { OpenSellPopup(itemId); });
            _items.Add(go);
        }
        // The empty-state object shows when no good in the table is held in the bag.
        NGUITools.SetActive(_noGood2Show, _items.Count <= 0);
        _shelfGrid.repositionNow = true;
        _shelfGrid.Reposition();
        if (updateData)
            _shelfScrollView.ResetPosition();
    }

    public void ClearShelfGoodData()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].SetActive(false);
            _itemPool.Release(_items[i]);
        }
        _items.Clear();
    }

    private void OpenSellPopup(int itemId)
    {
        UI.UIManager.inst.OpenPopup("TradingHall/TradingHallSellPopup", new TradingHallSellPopup.Parameter
        {
            isResell = false,
            sellGoodData = new TradingHallData.SellGoodData(itemId),
            onSellSuccess = delegate()
            {
                if (OnShelfGoodSuccessed != null)
                    OnShelfGoodSuccessed();
            },
        });
    }
}
