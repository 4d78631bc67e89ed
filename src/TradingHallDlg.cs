/*
 * Drives the two-tab trading hall dialog: tab 0 shows first-level catalogs on the left and a buy
 * list of goods for the picked catalog, and tab 1 hands off to the sell and shelf views. A catalog
 * click or a refresh asks TradingHallPayload for that catalog's goods. ResetBuyData then filters
 * and sorts the configured exchange entries into _curBuyInfoList, which both the fixed slots and
 * the wrap-content recycler read by index. Two checkbox filters are stored per user in PlayerPrefs
 * and decide which entries and slots appear. OnClose must undo the subscriptions made in OnCreate,
 * clear the pooled slots and reset the first-show flags so the next opening rebuilds the catalog.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 兑换所界面控制
/// </summary>
public class TradingHallDlg : UI.Dialog
{
    //买界面
    [SerializeField] private UIToggle[] _tabCategories;
    [SerializeField] private UILabel _labelCurrency;
    [SerializeField] private UILabel _labelOverdueGoodsCount;
    [SerializeField] private GameObject _leftTabContent;
    [SerializeField] private GameObject _rightTabContent;
    [SerializeField] private UISprite _hasGoodsSprite;
    [SerializeField] private UISprite _hasAvaliableGoodsSprite;
    [SerializeField] private GameObject _pickedGoodContent;
    [SerializeField] private GameObject _buyGoodsContent;
    [SerializeField] private TradingHallBuyGoodView _buyGoodView;
    [SerializeField] private TradingHallSellGoodView _sellGoodView;
    [SerializeField] private TradingHallShelfGoodView _shelfGoodView;
    [SerializeField] private UIScrollView _catalogScrollView;
    [SerializeField] private UITable _catalogTable;
    [SerializeField] private GameObject _catalogItemPrefab;
    [SerializeField] private GameObject _catalogItemRoot;
    [SerializeField] private UIScrollView _buyScrollView;
    [SerializeField] private UITable _buyTable;
    [SerializeField] private GameObject _buyItemPrefab;
    [SerializeField] private GameObject _buyItemRoot;
    [SerializeField] private GameObject _noGood2Show;

    /// <summary>
    /// Number of buy slots built as real objects; when the list has more entries than this, the
    /// same slots are recycled through the wrap-content component.
    /// </summary>
    private const int MAX_BUY_COUNT_SHOW = 10;

    /// <summary>
    /// One pool serves both catalog entries and buy slots: each generate method re-initializes it
    /// with its own prefab and root before taking an object, and both clear methods release into it
    /// and then clear it.
    /// </summary>
    private GameObjectPool _itemPool = new GameObjectPool();
    /// <summary>
    /// Index of the shown tab, -1 until a tab is picked; OnClose does not reset it, so reopening
    /// without a Parameter restores the last tab.
    /// </summary>
    private int _curPickedTab = -1;
    /// <summary>
    /// Filter flags loaded in OnCreate; true means the checkbox is ticked.
    /// </summary>
    private bool _curHasGoodsChecked = true;
    private bool _curAvaliableGoodsChecked = true;

    /// <summary>
    /// First-show flags: tab 0 builds the catalog and tab 1 hooks the shelf event only once per
    /// opening, and OnClose resets both.
    /// </summary>
    private bool _tab0Showed = false;
    private bool _tab1Showed = false;
      
    /// <summary>
    /// Catalog entries keyed by their index in the first-level catalog list, so skipped
    /// non-positive ids leave gaps in the keys.
    /// </summary>
    private Dictionary<int, TradingHallCatalog> _catalogItemDict = new Dictionary<int, TradingHallCatalog>();
    /// <summary>
    /// Built buy slots keyed by their index in _curBuyInfoList, at most MAX_BUY_COUNT_SHOW of them.
    /// </summary>
    private Dictionary<int, TradingHallBuySlot> _buyItemDict = new Dictionary<int, TradingHallBuySlot>();

    private TradingHallCatalog _curCatalog = null;
    /// <summary>
    /// Good shown in the detail view; null means the buy list is shown instead.
    /// </summary>
    private TradingHallData.BuyGoodData _curPickedBuyGoodData = null;
    /// <summary>
    /// Wrap-content recycler on _buyItemRoot, used while the list has more than MAX_BUY_COUNT_SHOW
    /// entries and destroyed by RemoveWC otherwise.
    /// </summary>
    private UIWrapContentEx _wc;
    /// <summary>
    /// Filtered and sorted config entries for the current catalog; slot real indices index into
    /// this list.
    /// </summary>
    private List<ExchangeHallInfo> _curBuyInfoList = null;
    
    public class Parameter : UI.Dialog.DialogParameter
    {
        /// <summary>
        /// A negative value selects the first toggle; a value past the toggle array sets no toggle,
        /// though UpdateUI still shows tab 1 content for it.
        /// </summary>
        public int openTabIndex;
    }

    #region override

    public override void OnCreate(UI.UIControler.UIParameter orgParam)
    {
        base.OnCreate(orgParam);

        // Stored flags are read per user id with 1 as the default, so both filters start ticked.
        _curHasGoodsChecked = PlayerPrefsEx.GetIntByUid("exchange_hall_has_goods", 1) == 1;
        _curAvaliableGoodsChecked = PlayerPrefsEx.GetIntByUid("exchange_hall_has_avaliable_goods", 1) == 1;

        //注册事件
        TradingHallPayload.Instance.OnSellDataUpdated -= OnSellDataUpdated;
        // Each handler is removed before it is added so it is never attached twice; all three
        // handlers only refresh the gold and overdue labels.
        TradingHallPayload.Instance.OnSellDataUpdated += OnSellDataUpdated;

        TradingHallPayload.Instance.OnBuyDataUpdated -= OnBuyDataUpdated;
        TradingHallPayload.Instance.OnBuyDataUpdated += OnBuyDataUpdated;

        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Without a Parameter the previous _curPickedTab is kept.
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            _curPickedTab = param.openTabIndex;
        }

        if (_curPickedTab < 0)
        {
            _tabCategories[0].value = true;
        }
        else if (_curPickedTab >= 0 && _curPickedTab < _tabCategories.Length)
        {
            _tabCategories[_curPickedTab].value = true;
        }

        UpdateUI();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        // Clears the pooled catalog and buy slots and the child views, resets the first-show
        // flags, and detaches every handler added in OnCreate and ShowTab1Content.
        ClearCatalogData();
        ClearBuyData();

        if (_buyGoodView != null)
            _buyGoodView.ClearBuyGoodData();

        if (_sellGoodView != null)
            _sellGoodView.ClearSellGoodData();

        if (_shelfGoodView != null)
        {
            _shelfGoodView.ClearShelfGoodData();
            _shelfGoodView.OnShelfGoodSuccessed -= OnShelfGoodSuccessed;
        }

        _tab0Showed = false;
        _tab1Showed = false;

        //移除事件
        TradingHallPayload.Instance.OnSellDataUpdated -= OnSellDataUpdated;
        TradingHallPayload.Instance.OnBuyDataUpdated -= OnBuyDataUpdated;

        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }

    #endregion


    #region Btn Events
    /// <summary>
    /// 直接加金币
    /// </summary>
    public void OnBuyGoldPressed()
    {
        Utils.ShowIAPStore(null);
    }

    /// <summary>
    /// Leaves the detail view. With the has-goods filter on, the list is rebuilt after a fresh
    /// request; otherwise only the goods are re-requested and the existing slots are refreshed in
    /// place through ResetBuyContent.
    /// </summary>
    public void OnBackBuyGoodsPressed()
    {
        _curPickedBuyGoodData = null;

        if (_curHasGoodsChecked)
        {
            ShowBuyContent(true, true);
        }
        else
        {
            RequestBuyContent(false, (ret, data) => {

                if (ret)
                {
                    ResetBuyContent();
                }
            });
        }
    }

    /// <summary>
    /// Toggles the has-goods filter, rebuilds the list from cached goods without a new request, and
    /// stores the choice per user.
    /// </summary>
    public void OnHasGoodsPressed()
    {
        _curHasGoodsChecked = !_curHasGoodsChecked;

        ShowCheckbox();
        ShowBuyContent();

        PlayerPrefsEx.SetIntByUid("exchange_hall_has_goods", _curHasGoodsChecked ? 1 : 0);
        PlayerPrefsEx.Save();
    }

    /// <summary>
    /// Same flow as OnHasGoodsPressed, for the available-goods filter.
    /// </summary>
    public void OnHasAvaliableGoodsPressed()
    {
        _curAvaliableGoodsChecked = !_curAvaliableGoodsChecked;

        ShowCheckbox();
        ShowBuyContent();

        PlayerPrefsEx.SetIntByUid("exchange_hall_has_avaliable_goods", _curAvaliableGoodsChecked ? 1 : 0);
        PlayerPrefsEx.Save();
    }

    /// <summary>
    /// tab0和tab1切换
    /// </summary>
    public void OnTabToggleUpdate()
    {
        int currentPickedIndex = this.GetPickedTabIndex();
        // Reacts only when a different toggle is on; the -1 that GetPickedTabIndex returns when no
        // toggle is on is ignored.
        if (currentPickedIndex != _curPickedTab && currentPickedIndex >= 0)
        {
            _curPickedTab = currentPickedIndex;
            if (_curPickedTab <= 0)
            {
                ShowTab0Content();
            }
            else
            {
                ShowTab1Content();
            }
        }
    }

    /// <summary>
    /// 刷新购买货架, 回到第一页
    /// </summary>
    public void OnRefreshGoodsPressed()
    {
        // Both arguments true: goods are re-requested with the screen blocked before the slots are
        // rebuilt.
        ShowBuyContent(true, true);
    }

    /// <summary>
    /// 刷新已选择的商品
    /// </summary>
    public void OnRefreshPickedPressed()
    {
        int catalog1Id = -1;
        int catalog2Id = -1;
        int catalog3Id = -1;

        // GetCatalogId fills the ids by reference from _curCatalog; any id it leaves untouched
        // stays -1.
        TradingHallPayload.Instance.GetCatalogId(_curCatalog, ref catalog1Id, ref catalog2Id, ref catalog3Id);

        // Nothing happens unless a good is picked. After a successful request, the detail view is
        // updated only when the refreshed good still exists with a positive exchange id; otherwise
        // it keeps its old data.
        if (_curPickedBuyGoodData != null)
        {
            TradingHallPayload.Instance.GetBuyGoods(catalog1Id, catalog2Id, catalog3Id, true, (ret, data) => {

                if (ret)
                {
                    var buyGoodDataNew = TradingHallPayload.Instance.GetBuyGoodDataById(_curPickedBuyGoodData.ExchangeId);
                    if (buyGoodDataNew != null && buyGoodDataNew.ExchangeId > 0 && _buyGoodView != null)
                        _buyGoodView.UpdateUI(buyGoodDataNew, _curCatalog);
                }
            });
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// Refreshes the checkboxes and header labels, then shows the tab content; any index of 0 or
    /// less counts as tab 0.
    /// </summary>
    private void UpdateUI()
    {
        ShowCheckbox();
        ShowMainContent();

        if (_curPickedTab <= 0)
        {
            ShowTab0Content();
        }
        else
        {
            ShowTab1Content();
        }
    }

    private void ShowTab0Content()
    {
        NGUITools.SetActive(_leftTabContent, true);
        NGUITools.SetActive(_rightTabContent, false);

        // The first show builds the catalog and simulates a click on the entry with key 0, whose
        // handler makes the first goods request; later shows only refresh the goods.
        if (!_tab0Showed)
        {
            _tab0Showed = true;
            GenerateCatalog();

            // Key 0 exists only when the first configured first-level id is positive; otherwise no
            // catalog is picked automatically.
            if (_catalogItemDict.ContainsKey(0))
            {
                _curCatalog = _catalogItemDict[0];
                if (_curCatalog != null)
                    _curCatalog.OnCatalogClicked();
            }
        }
        else
        {
            // Same branching as OnBackBuyGoodsPressed, except that the request here blocks the
            // screen.
            if (_curHasGoodsChecked)
            {
                ShowBuyContent(true, true);
            }
            else
            {
                RequestBuyContent(true, (ret, data) => {

                    if (ret)
                    {
                        ResetBuyContent();
                    }
                });
            }
        }
    }

    private void ShowTab1Content()
    {
        // The panel switch runs 0.05 seconds later through Utils.ExecuteInSecs, so the panels
        // change after this call returns.
        Utils.ExecuteInSecs(0.05f, ()=>{
            NGUITools.SetActive(_leftTabContent, false);
            NGUITools.SetActive(_rightTabContent, true);

            // The shelf view is filled and its success event hooked only on the first show per
            // opening; the sell view refreshes on every show.
            if (!_tab1Showed)
            {
                _tab1Showed = true;
                _sellGoodView.UpdateUI(true, true);
                _shelfGoodView.UpdateUI(true);

                _shelfGoodView.OnShelfGoodSuccessed -= OnShelfGoodSuccessed;
                _shelfGoodView.OnShelfGoodSuccessed += OnShelfGoodSuccessed;
            }
            else
            {
                _sellGoodView.UpdateUI(true, true);
            }
        });
    }

    /// <summary>
    /// After a successful shelving both views refresh with false arguments, unlike the true
    /// arguments used when the tab opens.
    /// </summary>
    private void OnShelfGoodSuccessed()
    {
        _sellGoodView.UpdateUI(false, false);
        _shelfGoodView.UpdateUI(false);
    }

    private void ShowMainContent()
    {
        // Gold is formatted with thousands separators; the overdue badge is hidden when the count
        // is 0.
        _labelCurrency.text = Utils.FormatThousands(PlayerData.inst.userData.currency.gold.ToString());
        _labelOverdueGoodsCount.text = TradingHallPayload.Instance.GoodOverdueCount.ToString();
        NGUITools.SetActive(_labelOverdueGoodsCount.gameObject, TradingHallPayload.Instance.GoodOverdueCount > 0);
    }

    private void ShowCheckbox()
    {
        if (_hasGoodsSprite != null)
            NGUITools.SetActive(_hasGoodsSprite.gameObject, _curHasGoodsChecked);

        if (_hasAvaliableGoodsSprite != null)
            NGUITools.SetActive(_hasAvaliableGoodsSprite.gameObject, _curAvaliableGoodsChecked);
    }
    #endregion

    #region

    /// <summary>
    /// Refreshes the buy side without creating slots. It switches between the detail and list
    /// panels, recomputes _curBuyInfoList, then rebinds each existing child of the recycler by its
    /// RealIndex and hides children past the list end; without a recycler the child loop is
    /// skipped.
    /// </summary>
    private void ResetBuyContent()
    {
        if (_buyGoodView != null)
            _buyGoodView.ClearBuyGoodData();

        NGUITools.SetActive(_pickedGoodContent, _curPickedBuyGoodData != null);
        NGUITools.SetActive(_buyGoodsContent, _curPickedBuyGoodData == null);

        if (_curPickedBuyGoodData != null)
        {
            // Looks the picked good up again in the fresh buy data; if it is gone or has no
            // positive id, a BuyGoodData built from the old exchange id alone is shown instead.
            var buyGoodDataNew = TradingHallPayload.Instance.TradingData.BuyGoodDataList.Find(x => x.ExchangeId == _curPickedBuyGoodData.ExchangeId);
            if(buyGoodDataNew == null || buyGoodDataNew.ExchangeId <= 0)
            {
                buyGoodDataNew = new TradingHallData.BuyGoodData(_curPickedBuyGoodData.ExchangeId);
            }
            _buyGoodView.UpdateUI(buyGoodDataNew, _curCatalog);
        }

        ResetBuyData();

        if (_wc != null)
        {
            for (int i = 0; i < _wc.transform.childCount; i++)
            {
                var slotTransform = _wc.transform.GetChild(i);
                if (slotTransform != null)
                {
                    TradingHallBuySlot tradingHallBuySlot = slotTransform.GetComponent<TradingHallBuySlot>();
                    if (tradingHallBuySlot != null)
                    {
                        // Example: with 12 entries, a child whose RealIndex is 15 is hidden and
                        // one at 11 is rebound.
                        if (_curBuyInfoList != null && tradingHallBuySlot.RealIndex < _curBuyInfoList.Count)
                        {
                            NGUITools.SetActive(tradingHallBuySlot.gameObject, true);
                            UpdateSpecialBuyContent(tradingHallBuySlot, tradingHallBuySlot.RealIndex);
                        }
                        else
                        {
                            NGUITools.SetActive(tradingHallBuySlot.gameObject, false);
                        }
                    }
                }
            }
        }

        ResetNoBuyHint();
    }

    private void ResetBuyData()
    {
        int catalog1Id = -1;
        int catalog2Id = -1;
        int catalog3Id = -1;
        TradingHallPayload.Instance.GetCatalogId(_curCatalog, ref catalog1Id, ref catalog2Id, ref catalog3Id);

        // Matches on the deepest level whose ids are all positive: ids (3, 7, -1) keep entries
        // with catalog1stId 3 and catalog2ndId 7, and (3, -1, -1) keep every entry under
        // catalog1stId 3.
        _curBuyInfoList = ConfigManager.inst.DB_ExchangeHall.GetExchangeHallInfoList().FindAll((x)=> {

            if (catalog1Id > 0 && catalog2Id > 0 && catalog3Id > 0)
                return x.catalog1stId == catalog1Id && 
                       x.catalog2ndId == catalog2Id && 
                       x.catalog3rdId == catalog3Id;
            
            if (catalog1Id > 0 && catalog2Id > 0)
            {
                return x.catalog1stId == catalog1Id &&
                       x.catalog2ndId == catalog2Id;
            }

            return x.catalog1stId == catalog1Id;
        });

        if (_curBuyInfoList == null)
            return;

        // Both filters together use a combined availability check; with neither ticked the list is
        // not narrowed.
        if (_curHasGoodsChecked && _curAvaliableGoodsChecked)
        {
            _curBuyInfoList = _curBuyInfoList.FindAll(x => TradingHallPayload.Instance.TradingData.HasThisGoodInBuyAvailable(x.internalId));
        }
        else if (_curHasGoodsChecked)
        {
            _curBuyInfoList = _curBuyInfoList.FindAll(x => TradingHallPayload.Instance.TradingData.HasThisGood2Buy(x.internalId));
        }
        else if (_curAvaliableGoodsChecked)
        {
            _curBuyInfoList = _curBuyInfoList.FindAll(x => TradingHallPayload.Instance.TradingData.HasThisGoodAvailable(x.internalId));
        }

        SortBuyContent();
    }

    /// <summary>
    /// Detaches each entry's click handler before returning it to the pool, because
    /// GenerateCatalogSlot adds the handler again whenever the object is reused.
    /// </summary>
    private void ClearCatalogData()
    {
        foreach (var item in _catalogItemDict)
        {
            item.Value.OnCurrentCatalogClicked -= OnCatalogClicked;
            GameObject slotGo = item.Value.gameObject;

            slotGo.SetActive(false);
            _itemPool.Release(slotGo);
        }

        _catalogItemDict.Clear();
        _itemPool.Clear();
    }


    /// <summary>
    /// Passing false keeps the scroll position, as catalog clicks do; the default also resets the
    /// scroll view and deactivates and reactivates its object.
    /// </summary>
    private void RepositionCatalog(bool resetScrollView = true)
    {
        _catalogTable.repositionNow = true;
        _catalogTable.Reposition();

        if (resetScrollView)
        {
            _catalogScrollView.ResetPosition();
            _catalogScrollView.gameObject.SetActive(false);
            _catalogScrollView.gameObject.SetActive(true);
        }   
    }

    /// <summary>
    /// Takes a catalog object from the shared pool under the catalog table, sets its level and id,
    /// and routes its clicks to OnCatalogClicked.
    /// </summary>
    private TradingHallCatalog GenerateCatalogSlot(int catalogLevel, int catalogId)
    {
        _itemPool.Initialize(_catalogItemPrefab, _catalogItemRoot);
        GameObject go = _itemPool.AddChild(_catalogTable.gameObject);
        NGUITools.SetActive(go, true);
        TradingHallCatalog ths = go.GetComponent<TradingHallCatalog>();
        ths.SetData(catalogLevel, catalogId);
        ths.OnCurrentCatalogClicked += OnCatalogClicked;
        return ths;
    }

    /// <summary>
    /// Rebuilds only first-level entries from config, skipping non-positive ids, then repositions
    /// the table and resets its scroll.
    /// </summary>
    private void GenerateCatalog()
    {
        ClearCatalogData();

        List<int> curCatalogIdList = ConfigManager.inst.DB_ExchangeHall.GetCatalog1List();
        if (curCatalogIdList != null)
        {
            for (int i = 0; i < curCatalogIdList.Count; i++)
            {
                if (curCatalogIdList[i] > 0)
                {
                    var catalog = GenerateCatalogSlot(1, curCatalogIdList[i]);
                    _catalogItemDict.Add(i, catalog);
                }
            }
        }

        RepositionCatalog();
    }

    /// <summary>
    /// Unhooks the recycler's item callback before releasing the slots so released objects are not
    /// refilled by it; the recycler itself is kept.
    /// </summary>
    private void ClearBuyData()
    {
        if (_wc != null)
        {
            _wc.SortBasedOnScrollMovement();
            _wc.onInitializeItem -= OnInitItem;
        }

        foreach (var item in _buyItemDict)
        {
            item.Value.OnCurrentBuySlotClicked -= OnBuySlotClicked;
            GameObject slotGo = item.Value.gameObject;

            slotGo.SetActive(false);
            _itemPool.Release(slotGo);
        }

        _buyItemDict.Clear();
        _itemPool.Clear();
    }

    /// <summary>
    /// The scroll is reset only before tab 0 was first shown or when forced; UpdateBuyContent
    /// forces it for short lists, so a long recycled list keeps its position.
    /// </summary>
    private void RepositionBuy(bool forceUpdate = false)
    {
        _buyTable.repositionNow = true;
        _buyTable.Reposition();

        if (!_tab0Showed || forceUpdate)
        {
            _buyScrollView.enabled = true;
            _buyScrollView.ResetPosition();
            _buyScrollView.restrictWithinPanel = true;
            _buyScrollView.InvalidateBounds();
        }
    }

    /// <summary>
    /// Takes a slot from the shared pool and binds it first to a BuyGoodData holding only the id;
    /// GenerateBuyContent then rebinds it with the fetched data.
    /// </summary>
    private TradingHallBuySlot GenerateBuySlot(TradingHallData.BuyGoodData buyGoodData, int realIndex)
    {
        _itemPool.Initialize(_buyItemPrefab, _buyItemRoot);
        GameObject go = _itemPool.AddChild(_buyTable.gameObject);
        TradingHallBuySlot ths = go.GetComponent<TradingHallBuySlot>();
        ths.OnCurrentBuySlotClicked += OnBuySlotClicked;
        UpdateSpecialBuyContent(ths, buyGoodData, realIndex);
        return ths;
    }

    #region Btns
    private void OnCatalogClicked(TradingHallCatalog catalog)
    {
        RepositionCatalog(false);

        ResetCatalogColor();

        _curCatalog = catalog;
        _curPickedBuyGoodData = null;
        if (catalog != null)
        {
            // A folded catalog refreshes goods only at level 1 or 2, while an unfolded one
            // refreshes and is highlighted at any level. Example: a folded level-3 entry becomes
            // _curCatalog but requests nothing.
            if (!catalog.Folded || catalog.CatalogLevel == 1 || catalog.CatalogLevel == 2)
            {
                ShowBuyContent(true, true);
                catalog.SetNameColor();
            }
        }
    }

    private void ResetCatalogColor()
    {
        // Includes inactive children, so hidden entries are reset too.
        TradingHallCatalog[] allCatalogList = _catalogTable.GetComponentsInChildren<TradingHallCatalog>(true);
        if(allCatalogList != null)
        {
            for (int i = 0; i < allCatalogList.Length; i++)
            {
                allCatalogList[i].ResetNameColor();
            }
        }
    }

    private void OnBuySlotClicked(TradingHallData.BuyGoodData buyGoodData)
    {
        if (buyGoodData == null)
            return;

        // Goods are re-requested first so the stock check uses fresh data; a failed request leaves
        // the view unchanged.
        RequestBuyContent(true, (ret, data) => {

            if (ret)
            {
                buyGoodData = TradingHallPayload.Instance.TradingData.BuyGoodDataList.Find(x=> x.ExchangeId == buyGoodData.ExchangeId);
                // A good with no items left, or missing from the fresh data, counts as sold out: a
                // toast shows for 4 seconds and the list is refreshed in place.
                if (buyGoodData != null && buyGoodData.ItemTotalCount > 0)
                {
                    _curPickedBuyGoodData = buyGoodData;

                    NGUITools.SetActive(_pickedGoodContent, true);
                    NGUITools.SetActive(_buyGoodsContent, false);

                    if (_buyGoodView != null)
                        _buyGoodView.UpdateUI(buyGoodData, _curCatalog);
                }
                else
                {
                    UI.UIManager.inst.toast.Show(Utils.XLAT("toast_exchange_hall_item_sold_out"), null, 4f, true);
                    ResetBuyContent();
                }
            }
        });
    }

    #endregion

    /// <summary>
    /// Refreshes the existing slots from the current data at once, then clears and rebuilds them;
    /// when catalogClicked is true the rebuild waits for a goods request.
    /// </summary>
    private void ShowBuyContent(bool catalogClicked = false, bool blockScreen = false)
    {
        ResetBuyContent();
        UpdateBuyContent(catalogClicked, blockScreen);
    }

    /// <summary>
    /// Needs _curBuyInfoList set by ResetBuyData. Builds at most MAX_BUY_COUNT_SHOW slots for the
    /// first entries; entries without a positive internalId get no slot, which leaves a gap in the
    /// dictionary keys.
    /// </summary>
    private void GenerateBuyContent()
    {
        ClearBuyData();

        for (int i = 0; i < MAX_BUY_COUNT_SHOW; i++)
        {
            //塞满UI显示的商品
            if (i < _curBuyInfoList.Count && _curBuyInfoList[i].internalId > 0)
            {
                //buy list内容生成
                var ths = GenerateBuySlot(new TradingHallData.BuyGoodData(_curBuyInfoList[i].internalId), i);
                // Rebinds the slot with the fetched data when it exists; otherwise the id-only
                // binding stays.
                UpdateSpecialBuyContent(ths, i);
                _buyItemDict.Add(i, ths);
            }
        }

        RepositionBuy();
    }

    /// <summary>
    /// 进入时 or  刷新时跳转
    /// </summary>
    private void RequestBuyContent(bool blockScreen, System.Action<bool, object> callback)
    {
        // Requests goods for the current catalog's ids and forwards the result; a null callback is
        // allowed.
        int catalog1Id = -1;
        int catalog2Id = -1;
        int catalog3Id = -1;

        TradingHallPayload.Instance.GetCatalogId(_curCatalog, ref catalog1Id, ref catalog2Id, ref catalog3Id);
        TradingHallPayload.Instance.GetBuyGoods(catalog1Id, catalog2Id, catalog3Id, blockScreen, (ret, data) => 
        {
            if(callback != null)
                callback(ret, data);
        });
    }

    /// <summary>
    /// Slots are cleared before the request, so when a clicked-catalog request fails the list is
    /// left without slots.
    /// </summary>
    private void UpdateBuyContent(bool catalogClicked, bool blockScreen)
    {
        ClearBuyData();

        if(catalogClicked)
        {
            RequestBuyContent(blockScreen, (ret, data)=> {

                if (ret)
                {
                    //update buy content
                    UpdateBuyContent();
                }
            });
        }
        else
        {
            //update buy content
            UpdateBuyContent();
        }
    }

    /// <summary>
    /// Must called after NBI_BUY_GOODS.get
    /// </summary>
    private void UpdateBuyContent()
    {
        // Recomputes the list and builds the fixed slots, then either hands them to the recycler
        // or drops the recycler and resets scrolling.
        ResetBuyData();

        GenerateBuyContent();
       
        if (_curBuyInfoList != null && _curBuyInfoList.Count > MAX_BUY_COUNT_SHOW)
        {
            // The recycler counts indices downward: 25 entries give minIndex -24 and maxIndex 0,
            // and OnInitItem then accepts real indices 0 to 24.
            UpdateWC(0 - (_curBuyInfoList != null ? _curBuyInfoList.Count - 1 : 0), 0);
        }
        else
        {
            RemoveWC();
            RepositionBuy(true);
        }

        ResetNoBuyHint();
    }

    private void ResetNoBuyHint()
    {
        NGUITools.SetActive(_noGood2Show, _curBuyInfoList == null || _curBuyInfoList.Count <= 0);
    }

    /// <summary>
    /// Orders equipment before non-equipment, then by higher Quality, higher Enhanced and higher
    /// RequireLevel, and last by ascending Prority. Example: two non-equipment entries equal in the
    /// first three keys, with Prority 2 and 5, keep 2 first.
    /// </summary>
    private void SortBuyContent()
    {
        if (_curBuyInfoList != null)
        {
            _curBuyInfoList.Sort(delegate (ExchangeHallInfo x, ExchangeHallInfo y)
            {
                if (x.IsEquipment != y.IsEquipment)
                {
                    return y.IsEquipment.CompareTo(x.IsEquipment);
                }
                else if (x.Quality != y.Quality)
                {
                    return y.Quality.CompareTo(x.Quality);
                }
                else if (x.Enhanced != y.Enhanced)
                {
                    return y.Enhanced.CompareTo(x.Enhanced);
                }
                else if (x.RequireLevel != y.RequireLevel)
                {
                    return y.RequireLevel.CompareTo(x.RequireLevel);
                }
                else
                {
                    return x.Prority.CompareTo(y.Prority);
                }
            });
        }
    }

    /// <summary>
    /// Binds the data, then shows or hides the slot by the same checkbox combination as
    /// ResetBuyData, except that the available-only case reads the good's own flag; with neither
    /// box ticked the slot is always shown. A null slot or null data, or an id of 0 or less, does
    /// nothing.
    /// </summary>
    private void UpdateSpecialBuyContent(TradingHallBuySlot buySlot, TradingHallData.BuyGoodData buyGoodData, int realIndex)
    {
        if (buySlot != null && buyGoodData != null && buyGoodData.ExchangeId > 0)
        {
            buySlot.SetData(buyGoodData, realIndex);
            GameObject go = buySlot.transform.gameObject;

            if (_curHasGoodsChecked && _curAvaliableGoodsChecked)
            {
                NGUITools.SetActive(go, TradingHallPayload.Instance.TradingData.HasThisGoodInBuyAvailable(buyGoodData.ExchangeId));
            }
            else if (_curHasGoodsChecked)
            {
                NGUITools.SetActive(go, TradingHallPayload.Instance.TradingData.HasThisGood2Buy(buyGoodData.ExchangeId));
            }
            else if (_curAvaliableGoodsChecked)
            {
                NGUITools.SetActive(go, buyGoodData.ThisGoodAvailable);
            }
            else
            {
                NGUITools.SetActive(go, true);
            }
        }
    }

    /// <summary>
    /// Binds the slot to the entry at realIndex, first as an id-only placeholder and then with the
    /// fetched good if one matches; an index out of range or a non-positive id leaves the slot
    /// unchanged.
    /// </summary>
    private void UpdateSpecialBuyContent(TradingHallBuySlot buySlot, int realIndex)
    {
        if(buySlot == null)
            return;

        if (_curBuyInfoList != null && realIndex < _curBuyInfoList.Count && _curBuyInfoList[realIndex].internalId > 0)
        {
            buySlot.SetData(new TradingHallData.BuyGoodData(_curBuyInfoList[realIndex].internalId), realIndex);

            var buyGoodData = TradingHallPayload.Instance.TradingData.BuyGoodDataList.Find(x => x.ExchangeId == _curBuyInfoList[realIndex].internalId);
            UpdateSpecialBuyContent(buySlot, buyGoodData, realIndex);
        }
    }

    /// <summary>
    /// Acts only when both the table and the recycler exist: it detaches the recycler from the
    /// scroll view and destroys the component.
    /// </summary>
    private void RemoveWC()
    {
        if (_buyTable && _wc)
        {
            this._wc.RemoveScrollView();
            Destroy(this._wc);
        }
    }

    /// <summary>
    /// Reuses the recycler on _buyItemRoot or adds one, configures it for the index range, and
    /// hooks OnInitItem before wrapping the slots.
    /// </summary>
    private void UpdateWC(int minIndex, int maxIndex)
    {
        if (_buyScrollView)
        {
            _buyScrollView.restrictWithinPanel = true;
            _buyScrollView.InvalidateBounds();
        }

        _wc = _buyItemRoot.GetComponent<UIWrapContentEx>();
        if (_wc == null)
        {
            _wc = _buyItemRoot.AddComponent<UIWrapContentEx>();
        }

        if (_wc != null)
        {
            _wc.rowNum = 2; //一个碎片里的内容最大行数，要严格定义好
            _wc.minIndex = minIndex;
            _wc.maxIndex = maxIndex;
            _wc.itemWidth = 850;
            _wc.itemHeight = 340;
            _wc.cullContent = false;
            // Removing before adding keeps a single OnInitItem subscription when UpdateWC runs
            // again.
            _wc.onInitializeItem -= OnInitItem;
            _wc.onInitializeItem += OnInitItem;

            _wc.SortBasedOnScrollMovement();
            _wc.WrapContent();
        }
    }

    /// <summary>
    /// Slots whose real index lies between 0 and -minIndex are shown and rebound; any other index
    /// hides the slot.
    /// </summary>
    private void OnInitItem(GameObject obj, int wrapIndex, int realIndex)
    {
        if(realIndex <= -_wc.minIndex && realIndex > -1)
        {
            NGUITools.SetActive(obj, true);
            TradingHallBuySlot ths = obj.GetComponent<TradingHallBuySlot>();
            UpdateSpecialBuyContent(ths, realIndex);
        }
        else
        {
            NGUITools.SetActive(obj, false);
        }
    }

    #endregion


    #region Events
    private void OnSellDataUpdated()
    {
        ShowMainContent();
    }

    private void OnBuyDataUpdated()
    {
        ShowMainContent();
    }

    private void OnSecondEvent(int time)
    {
        ShowMainContent();
    }

    /// <summary>
    /// Returns the first toggle that is on, or -1 when none is.
    /// </summary>
    private int GetPickedTabIndex()
    {
        for (int i = 0; i < _tabCategories.Length; i++)
        {
            if (_tabCategories[i].value)
            {
                return i;
            }
        }

        return -1;
    }

    #endregion
}
