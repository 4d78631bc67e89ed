/*
 * Sell tab that lists the player's own listings in pooled rows. UpdateUI either refetches sell
 * data from the server and then builds, or builds straight from the cached TradingData.
 * ShowSellContent clears the old rows and sorts the cached list in place. It then creates one
 * TradingHallSellGoodSlot per listing, subscribes to the payload's sell-update event and to the
 * tick, and fills the current/max shelf hint. ClearSellGoodData also removes the sell-update
 * handler, so every rebuild must re-add it, and OnDisable detaches both handlers and releases the
 * rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using I2.Loc;

public class TradingHallSellGoodView : MonoBehaviour
{
    #region Parameters
    [SerializeField]
    UILabel _labelSellHint;
    [SerializeField]
    GameObject _noGood2Show;
    [SerializeField]
    UIScrollView _sellScrollView;
    [SerializeField]
    UITable _sellTable;
    [SerializeField]
    GameObject _sellItemPrefab;
    [SerializeField]
    GameObject _sellItemRoot;

    /// <summary>
    /// Reused for the localized hint: "0" holds the current shelf count and "1" the maximum.
    /// </summary>
    Dictionary<string, string> _hintParam = new Dictionary<string, string>();
    /// <summary>
    /// Rows keyed by their position in the sorted list, rebuilt from an empty dictionary on each
    /// ShowSellContent.
    /// </summary>
    Dictionary<int, TradingHallSellGoodSlot> _sellItemDict = new Dictionary<int, TradingHallSellGoodSlot>();
    GameObjectPool _itemPool = new GameObjectPool();
    #endregion

    public void UpdateUI(bool updateData = false, bool blockScreen = false)
    {
        // The hint stays blank until ShowSellContent refills it, including while a fetch is
        // pending.
        _labelSellHint.text = string.Empty;
        if (updateData)
        {
            // Rows are cleared before the request so stale rows are not shown while waiting. The
            // callback rebuilds from cached data even when the request failed.
            ClearSellGoodData();
            TradingHallPayload.Instance.GetSellGoods(blockScreen, delegate(bool ret, object data)
            {
                if (this.gameObject != null)
                {
                    ShowSellContent();
                }
            });
        }
        else
        {
            ShowSellContent();
        }
    }

    void OnDisable()
    {
        // Both subscriptions and the rows are rebuilt by ShowSellContent. Dropping them on
        // disable stops updates for a hidden tab.
        TradingHallPayload.Instance.OnSellDataUpdated -= OnSellDataUpdated;
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        ClearSellGoodData();
    }

    void ShowSellContent()
    {
        ClearSellGoodData();

        // ClearSellGoodData above removed this handler, so it is added again here.
        // OnSellDataUpdated calls UpdateUI, which rebuilds through this method.
        TradingHallPayload.Instance.OnSellDataUpdated -= OnSellDataUpdated;
        TradingHallPayload.Instance.OnSellDataUpdated += OnSellDataUpdated;

        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;

        var sellList = TradingHallPayload.Instance.TradingData.SellGoodDataList;
        if (sellList != null)
        {
            // The list is sorted in place on the payload's shared list. Because false sorts before
            // true, expired listings come first, then each group by ascending ValidTime. For
            // example, valid 500, expired 300 and valid 200 become expired 300, valid 200, valid
            // 500.
            sellList.Sort((x, y) =>
            {
                if (x.IsValid != y.IsValid)
                {
                    return x.IsValid.CompareTo(y.IsValid);
                }
                return x.ValidTime.CompareTo(y.ValidTime);
            });
            for (var i = 0; i < sellList.Count; i++)
            {
                var iter = GenerateSellGoodSlot(sellList[i], i);
                // Index keys cannot collide, because the dictionary was emptied at the top of this
                // method.
                _sellItemDict.Add(i, iter);
            }
        }
        
        RepositionSellGood();
        UpdateTipContent();
    }

    void UpdateTipContent()
    {
        _hintParam.Clear();
        _hintParam.Add("0", TradingHallPayload.Instance.CurrentShelfCount.ToString());
        _hintParam.Add("1", TradingHallPayload.Instance.MaxShelfCount.ToString());
        _labelSellHint.text = ScriptLocalization.GetWithPara("exchange_hall_sell_goods_currently_listed_amount", _hintParam);

        // The empty-state node shows only when no rows were built.
        NGUITools.SetActive(_noGood2Show, _sellItemDict == null || _sellItemDict.Count <= 0);
    }

    public void ClearSellGoodData()
    {
        TradingHallPayload.Instance.OnSellDataUpdated -= OnSellDataUpdated;
        
        // Each row is detached from the tick before it is deactivated and returned to the pool.
        foreach (var item in _sellItemDict)
        {
            item.Value.ClearData();
            GameObject itemGo = item.Value.gameObject;
            itemGo.SetActive(false);
            _itemPool.Release(itemGo);
        }

        _sellItemDict.Clear();
        _itemPool.Clear();
    }

    void RepositionSellGood(bool resetScrollView = true)
    {
        // The table is flagged and repositioned immediately, so the rows are laid out before the
        // scroll view is reset.
        _sellTable.repositionNow = true;
        _sellTable.Reposition();
        if (resetScrollView)
        {
            _sellScrollView.ResetPosition();
            // Turning the object off and back on reruns its disable and enable handlers after the
            // reset.
            _sellScrollView.gameObject.SetActive(false);
            _sellScrollView.gameObject.SetActive(true);
        }
    }

    TradingHallSellGoodSlot GenerateSellGoodSlot(TradingHallData.SellGoodData sellGoodData, int sellIndex)
    {
        _itemPool.Initialize(_sellItemPrefab, _sellItemRoot);
        GameObject itemGo = _itemPool.AddChild(_sellTable.gameObject);
        NGUITools.SetActive(itemGo, true);
        var soldGoodSlot = itemGo.GetComponent<TradingHallSellGoodSlot>();
        soldGoodSlot.SetData(sellGoodData, sellIndex);
        return soldGoodSlot;
    }

    void OnSellDataUpdated()
    {
        if (this.gameObject != null)
        {
            UpdateUI();
        }
    }

    void OnSecondEvent(int time)
    {
        // The hint refreshes every tick because CurrentShelfCount drops as listings expire.
        if (this.gameObject != null)
        {
            UpdateTipContent();
        }
    }
}
