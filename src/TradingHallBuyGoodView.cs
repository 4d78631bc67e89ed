/*
 * Builds the purchase panel for one selected good: a header with name, enhancement suffix, average
 * price and an icon tinted by availability, then one TradingHallBuyGoodSlot row per unit price in
 * ascending order. The public UpdateUI stores the good and the catalog and subscribes once to the
 * payload's OnBuyDataUpdated. The private UpdateUI redraws the header, and ShowBuyContent returns
 * all old rows to the pool before creating new ones. When a row reports a purchase, or the payload
 * reports new buy data, the good is looked up again by ExchangeId and the panel is rebuilt.
 * ClearBuyGoodData releases the rows and drops the payload subscription.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class TradingHallBuyGoodView : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private UILabel _labelItemName;

        [SerializeField]
        private UILabel _labelEquipmentEnhanced;

        [SerializeField]
        private UILabel _labelItemAveragePrice;

        [SerializeField]
        private ItemIconRenderer _itemIconRenderer;

        [SerializeField]
        private GameObject _noGood2Show;

        [SerializeField]
        private GameObject _noSellRecordNode;

        [SerializeField]
        private UIScrollView _buyScrollView;

        [SerializeField]
        private UITable _buyTable;

        [SerializeField]
        private GameObject _buyItemPrefab;

        [SerializeField]
        private GameObject _buyItemRoot;

        private TradingHallData.BuyGoodData _buyGoodData;

        private TradingHallCatalog _catalog = null;

        /// <summary>
        /// False only while OnBuyGoodSuccess rebuilds the panel, so the list keeps its scroll
        /// position after a purchase. Every other rebuild scrolls back to the start.
        /// </summary>
        private bool _resetScrollView = true;

        /// <summary>
        /// Rows keyed by their 1-based price-tier index, as assigned in ShowBuyContent.
        /// </summary>
        private readonly Dictionary<int, TradingHallBuyGoodSlot> _buyItemDict = new Dictionary<int, TradingHallBuyGoodSlot>();

        private readonly GameObjectPool _itemPool = new GameObjectPool();

        #endregion

        #region UI Handlers

        public void OnItemInfoClick()
        {
            if (_buyGoodData == null)
                return;

            var enhanced = _buyGoodData.EquipmentEnhanced;

            Utils.ShowItemTip(_buyGoodData.ItemId, _itemIconRenderer.transform, _buyGoodData.EquipmentId, 0, enhanced);
        }

        #endregion

        #region Interface

        public void UpdateUI(TradingHallData.BuyGoodData buyGoodData , TradingHallCatalog catalog)
        {
            _buyGoodData = buyGoodData;

            _catalog = catalog;

            // Removing before adding keeps the handler registered once, however often the panel is
            // refreshed.
            TradingHallPayload.Instance.OnBuyDataUpdated -= OnBuyDataUpdated;
            TradingHallPayload.Instance.OnBuyDataUpdated += OnBuyDataUpdated;

            UpdateUI();
        }
        #endregion

        #region Private Functions

        private void UpdateUI()
        {
            if (_buyGoodData == null)
                return;

            var itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(_buyGoodData.ItemId);
            if (itemStaticInfo != null)
            {
                _labelItemName.text = itemStaticInfo.LocName;

                if (_buyGoodData.EquipmentEnhanced > 0)
                    _labelEquipmentEnhanced.text = "+" + _buyGoodData.EquipmentEnhanced;
                else
                    _labelEquipmentEnhanced.text = string.Empty;

                // With EquipmentEnhanced 5 the name label ends in "+5", and the separate enhanced
                // label holds "+5" as well.
                _labelItemName.text += _labelEquipmentEnhanced.text;
                _labelItemAveragePrice.text = Utils.FormatThousands(_buyGoodData.ItemAveragePrice.ToString());

                // The parent of the average-price label shows only when the average is positive.
                // Otherwise the no-sale-record node takes its place.
                NGUITools.SetActive(_labelItemAveragePrice.transform.parent.gameObject, _buyGoodData.ItemAveragePrice > 0);
                NGUITools.SetActive(_noSellRecordNode, _buyGoodData.ItemAveragePrice <= 0);

                EquipmentManager.Instance.ConfigQualityLabelWithColor(_labelItemName, itemStaticInfo.Quality);

                _itemIconRenderer.SetData(_buyGoodData.ItemId, string.Empty, true);


                // Icon tint: grey when no stock is left, normal when the good is available,
                // red-tinted otherwise.
                if (_buyGoodData.ItemTotalCount <= 0)
                {
                    GreyUtility.Grey(_itemIconRenderer.gameObject);
                }
				else if (_buyGoodData.ThisGoodAvailable)
                {
                    GreyUtility.Normal(_itemIconRenderer.gameObject);
                }
                else
                {
                    GreyUtility.Custom(_itemIconRenderer.gameObject, new Color(1f, 0.3137255f, 0.3137255f));
                }
            }

            // Rows are rebuilt even when the item config lookup returns null.
            ShowBuyContent();
        }


        /// <summary>
        /// Each row is unhooked before it is pooled, because GenerateBuyGoodSlot subscribes again
        /// when the object is reused. Without this a recycled row would call OnBuyGoodSuccess more
        /// than once.
        /// </summary>
        public void ClearBuyGoodData()
        {
            foreach (var buyGood in _buyItemDict)
            {
                buyGood.Value.OnBuyGoodSuccess -= OnBuyGoodSuccess;
                var go = buyGood.Value.gameObject;
                go.SetActive(false);
                _itemPool.Release(go);
            }

            _buyItemDict.Clear();

            _itemPool.Clear();

            TradingHallPayload.Instance.OnBuyDataUpdated -= OnBuyDataUpdated;
        }

        private void RepositionBuyGood()
        {
            _buyTable.repositionNow = true;
            _buyTable.Reposition();

            if (_resetScrollView)
            {
                _buyScrollView.ResetPosition();

                _buyScrollView.gameObject.SetActive(false);
                _buyScrollView.gameObject.SetActive(true);
            }
        }

        private TradingHallBuyGoodSlot GenerateBuyGoodSlot(TradingHallData.BuyGoodData buyGoodData, int itemUnitPrice, int itemCount, int buyIndex)
        {
            _itemPool.Initialize(_buyItemPrefab, _buyItemRoot);

            var go = _itemPool.AddChild(_buyTable.gameObject);
            NGUITools.SetActive(go, true);
            var script = go.GetComponent<TradingHallBuyGoodSlot>();
            script.SetData(buyGoodData, itemUnitPrice, itemCount, buyIndex , _catalog);
            // ClearBuyGoodData removes this subscription again when the rows are released.
            script.OnBuyGoodSuccess += OnBuyGoodSuccess;

            return script;
        }

        private void OnBuyGoodSuccess()
        {
            if (_buyGoodData == null)
                return;
            // Suppresses the scroll reset for this one rebuild only, and the flag is restored
            // right after.
            _resetScrollView = false;

            // If the lookup gives null or an ExchangeId of 0 or less, the panel is left as it was.
            // OnBuyDataUpdated instead falls back to a new BuyGoodData.
            var updateBuyData = TradingHallPayload.Instance.GetBuyGoodDataById(_buyGoodData.ExchangeId);
            if (updateBuyData != null && updateBuyData.ExchangeId > 0)
                UpdateUI(updateBuyData, _catalog);

            _resetScrollView = true;
        }

        private void ShowBuyContent()
        {
            ClearBuyGoodData();

            if (_buyGoodData != null && _buyGoodData.ItemSaleUnitPrices != null)
            {
                var buyIndex = 0;
                //  顺序
                _buyGoodData.ItemSaleUnitPrices.Sort((x, y) =>
                {
                    return x.Key.CompareTo(y.Key);
                });

                foreach (var itemSaleUnitPriceKv in _buyGoodData.ItemSaleUnitPrices)
                {
                    // Pre-increment makes the indices start at 1. Key is the unit price and Value
                    // the count on sale at that price.
                    var slot = GenerateBuyGoodSlot(_buyGoodData, itemSaleUnitPriceKv.Key, itemSaleUnitPriceKv.Value, ++buyIndex);
                    _buyItemDict.Add(buyIndex, slot);
                }
            }

            // The empty-state node shows when there is no good, no price list or an empty one.
            NGUITools.SetActive(_noGood2Show, _buyGoodData == null || _buyGoodData.ItemSaleUnitPrices == null || !(_buyGoodData.ItemSaleUnitPrices.Count > 0));

            RepositionBuyGood();
        }

        private void OnBuyDataUpdated()
        {
            if (_buyGoodData == null)
                return;

            // Searches the payload's current list directly. If the good is no longer there, a new
            // BuyGoodData built from only the ExchangeId is shown instead, so the panel still
            // redraws for the same good.
            var updateBuyData = TradingHallPayload.Instance.TradingData.BuyGoodDataList.Find(x => x.ExchangeId == _buyGoodData.ExchangeId);
            if (updateBuyData == null || updateBuyData.ExchangeId <= 0)
                updateBuyData = new TradingHallData.BuyGoodData(_buyGoodData.ExchangeId);

            UpdateUI(updateBuyData, _catalog);
        }

        #endregion
    }
