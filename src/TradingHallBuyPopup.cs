/*
 * A popup that lets the player choose how many units of one good to buy at a fixed unit price,
 * then submits the purchase. OnShow copies the parameter and caps the quantity by stock, by
 * affordable gold and, for goods with a bag type, by one; the slider then starts at that maximum.
 * The slider, the step buttons and the labels stay in step through _curBuyCount and
 * UpdateBuySlider. OnBuyBtnPressed sends the request. On success it fires the caller's callback
 * and closes; on failure it shows the error and requests the good list for the current catalog
 * again.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

    public class TradingHallBuyPopup : Popup
    {
        #region Parameter

        public class Parameter : PopupParameter
        {
            public TradingHallData.BuyGoodData buyGoodData;

            public int itemUnitPrice;

            /// <summary>
            /// Stock at this unit price. It is a long here, while the slot that fills it passes an
            /// int.
            /// </summary>
            public long itemCount;

            public Action onBuyGoodSuccess;

            public TradingHallCatalog catalog = null;
        }

        #endregion

        #region Variables

        [SerializeField]
        private UILabel _labelItemName;

        [SerializeField]
        private UILabel _labelEquipmentEnhanced;

        [SerializeField]
        private UILabel _labelItemUnitPrice;

        [SerializeField]
        private UILabel _labelItemFreezeTime;

        [SerializeField]
        private UILabel _labelTotalPrice;

        [SerializeField]
        private ItemIconRenderer _itemIconRenderer;

        [SerializeField]
        private UIButton _buyButton;

        [SerializeField]
        private UIProgressBar _buyProgressBar;

        [SerializeField]
        private UIInput _buyInput;

        private TradingHallData.BuyGoodData _buyGoodData;

        private int _itemUnitPrice;

        private long _itemCount;

        /// <summary>
        /// Upper bound of the quantity, fixed in OnShow.
        /// </summary>
        private long _maxBuyCount;

        /// <summary>
        /// Chosen quantity. The slider maps it into 0 to _maxBuyCount, and it starts at the
        /// maximum.
        /// </summary>
        private long _curBuyCount;

        private Action _onBuyGoodSuccess;

        /// <summary>
        /// Gets the maximum as MaxSize and the progress bar on each step-button press. Play with +1
        /// or -1 starts the stepping and Stop ends it.
        /// </summary>
        private readonly ProgressBarTweenProxy _proxy = new ProgressBarTweenProxy();

        private readonly Dictionary<string, string> _exchangeFreezeParam = new Dictionary<string, string>();

        private TradingHallCatalog _catalog = null;

        #endregion

        #region Overrides

        public override void OnShow(UIParameter orgParam)
        {
            base.OnShow(orgParam);

            // If the parameter is not of this type, the fields keep the values from any earlier
            // showing.
            var parameter = orgParam as Parameter;
            if (parameter != null)
            {
                _buyGoodData = parameter.buyGoodData;
                _itemUnitPrice = parameter.itemUnitPrice;
                _itemCount = parameter.itemCount;
                _catalog = parameter.catalog;

                _onBuyGoodSuccess = parameter.onBuyGoodSuccess;
            }

            // The maximum is the smaller of the stock and gold divided by unit price, rounded down.
            // For example, with 1000 gold, a price of 300 and a stock of 10 it is floor(3.33) = 3.
            // A price of zero or less means the stock alone sets the limit.
            _curBuyCount = _maxBuyCount = (long)UnityEngine.Mathf.Min(_itemCount, _itemUnitPrice > 0 ? Mathf.Floor((float)PlayerData.inst.userData.currency.gold / (float)_itemUnitPrice) : _itemCount);

            if (_buyGoodData != null)
            {
                // Goods with any bag type other than None are limited to one per purchase. A
                // maximum of 3 becomes 1, and 0 stays 0.
                BagType itemBagType = TradingHallPayload.Instance.GetBagType(_buyGoodData.ExchangeId);
                if (itemBagType != BagType.None)
                {
                    _curBuyCount = _maxBuyCount = (long)UnityEngine.Mathf.Min(_maxBuyCount, 1);
                }
            }


            _proxy.MaxSize = (int)_maxBuyCount;

            // The bar starts full because the current count equals the maximum. With a maximum of
            // 0 the bar is set to 0, so there is no division by zero.
            _buyProgressBar.value = _maxBuyCount > 0 ?UnityEngine.Mathf.Clamp01((float)_curBuyCount / (float)_maxBuyCount):0;
            // One step per count from 0 to max: a maximum of 3 gives 4 steps, at 0, 1/3, 2/3 and
            // 1.
            _buyProgressBar.numberOfSteps = (int)_maxBuyCount + 1;

            UpdateUI();
            UpdateBuySlider();
        }

        public override void OnHide(UIParameter orgParam)
        {
            base.OnHide(orgParam);
        }

        #endregion

        #region UI Handlers

        public void OnCloseBtnPressed()
        {
            UIManager.inst.ClosePopup(ID);
        }

        public void OnItemInfoClick()
        {
            if (_buyGoodData == null)
                return;

            var enhanced = _buyGoodData.EquipmentEnhanced;

            Utils.ShowItemTip(_buyGoodData.ItemId, _itemIconRenderer.transform, _buyGoodData.EquipmentId, 0, enhanced);
        }

        public void OnBuyBtnPressed()
        {
            if (_buyGoodData == null)
                return;


            // The callback gets a success flag and the response data.
            TradingHallPayload.Instance.BuyGood(_buyGoodData.ExchangeId, _itemUnitPrice, _curBuyCount, _catalog ,(ret, data) =>
            {
                if (ret)
                {
                    if (_onBuyGoodSuccess != null)
                        _onBuyGoodSuccess();

                    OnCloseBtnPressed();
                }
                else
                {
                    // On failure the response is read as a Hashtable for the error message. The
                    // three catalog ids start at -1 before GetCatalogId fills them, and the good
                    // list is requested again.
                    var hash = data as System.Collections.Hashtable;

                    TradingHallPayload.Instance.CheckErrorMessage(hash);

                    int catalog1 = -1;
                    int catalog2 = -1;
                    int catalog3 = -1;
                    TradingHallPayload.Instance.GetCatalogId(_catalog, ref catalog1, ref catalog2, ref catalog3);

                    TradingHallPayload.Instance.GetBuyGoods(catalog1, catalog2, catalog3);
                }
            });
        }


        public void OnSliderValueChanged()
        {
            // Turns the bar position back into a count: with a maximum of 3, a value of 0.67
            // rounds to 2. The labels refresh only when the count changes.
            var count = UnityEngine.Mathf.RoundToInt(_maxBuyCount * _buyProgressBar.value);
            if (_curBuyCount != count)
            {
                _curBuyCount = count;
                UpdateBuySlider();
            }
        }

        public void OnSliderSubtractBtnDown()
        {
            _proxy.Slider = _buyProgressBar;
            _proxy.Play(-1);
        }

        /// <summary>
        /// The labels are refreshed on release as well as from slider changes.
        /// </summary>
        public void OnSliderSubtractBtnUp()
        {
            _proxy.Stop();
            UpdateBuySlider();
        }

        public void OnSliderPlusBtnDown()
        {
            _proxy.Slider = _buyProgressBar;
            _proxy.Play(1);
        }

        public void OnSliderPlusBtnUp()
        {
            _proxy.Stop();
            UpdateBuySlider();
        }

        #endregion

        #region Privates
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

                _labelItemName.text += _labelEquipmentEnhanced.text;

                EquipmentManager.Instance.ConfigQualityLabelWithColor(_labelItemName, itemStaticInfo.Quality);

                _labelItemUnitPrice.text = Utils.FormatThousands(_itemUnitPrice.ToString());

                var exchangData = ConfigManager.inst.DB_ExchangeHall.Get(_buyGoodData.ExchangeId);
                if (exchangData != null)
                {
                    _exchangeFreezeParam.Clear();
                    // freezeTime is divided by 86400 and rounded up, so 90000 shows 2. The result
                    // is parameter "0" of the localized text.
                    _exchangeFreezeParam.Add("0", Mathf.CeilToInt(exchangData.freezeTime / 86400F).ToString());
                    _labelItemFreezeTime.text = ScriptLocalization.GetWithPara("exchange_hall_item_frozen_time_description", _exchangeFreezeParam, true);
                }


                _itemIconRenderer.SetData(_buyGoodData.ItemId, string.Empty, true);
            }

            UpdateBuySlider();
        }

        private void UpdateBuySlider()
        {
            _buyInput.label.text = Utils.FormatThousands(_curBuyCount.ToString());
            // Total is count times unit price, computed as a long: 3 at 300 shows 900.
            _labelTotalPrice.text = Utils.FormatThousands((_curBuyCount * _itemUnitPrice).ToString());

            // Buying is disabled at a count of 0, which also covers a player who cannot afford one
            // unit.
            _buyButton.isEnabled = _curBuyCount > 0;
        }
        #endregion
    }
