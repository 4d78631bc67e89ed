/*
 * Shows one price tier of a good as a row: its position number, the stock available at that unit
 * price and the formatted price. SetData stores the values and refreshes the labels, and pressing
 * buy opens the buy popup with them, passing the popup's success back through OnBuyGoodSuccess.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;



    public class TradingHallBuyGoodSlot : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private UILabel _labelBuyIndex;

        [SerializeField]
        private UILabel _labelItemCount;

        [SerializeField]
        private UILabel _labelItemUnitPrice;

        /// <summary>
        /// The owning view subscribes here and reloads the good when this fires.
        /// </summary>
        public Action OnBuyGoodSuccess;

        private TradingHallData.BuyGoodData _buyGoodData;

        private int _buyIndex;

        private int _itemUnitPrice;

        private int _itemCount;

        /// <summary>
        /// Reused on each refresh: cleared and refilled with key "0" holding the count, which the
        /// "id_in_stock" text takes as its parameter.
        /// </summary>
        private readonly Dictionary<string, string> _buyParam = new Dictionary<string, string>();

        private TradingHallCatalog _catalog = null;

        #endregion

        #region Interface

        public void SetData(TradingHallData.BuyGoodData buyGoodData, int itemUnitPrice, int itemCount, int buyIndex, TradingHallCatalog catalog = null)
        {
            _buyGoodData = buyGoodData;

            _buyIndex = buyIndex;

            _itemUnitPrice = itemUnitPrice;

            _itemCount = itemCount;

            _catalog = catalog;

            UpdateUI();
        }

        #endregion

        #region UI handlers

        public void OnBuyBtnPressed()
        {
            // The lambda reads OnBuyGoodSuccess when the popup reports success, not when the popup
            // opens, so a handler removed in between is no longer called.
            var parameter = new TradingHallBuyPopup.Parameter
            {
                buyGoodData = _buyGoodData,
                itemUnitPrice = _itemUnitPrice,
                itemCount = _itemCount,
                catalog = _catalog,
                onBuyGoodSuccess = () =>
                {
                    if (OnBuyGoodSuccess != null)
                        OnBuyGoodSuccess();
                },
            };

            UIManager.inst.OpenPopup("TradingHall/TradingHallBuyPopup", parameter);
        }
        #endregion

        #region Private Functions

        private void UpdateUI()
        {
            if (_buyGoodData == null)
                return;
            _labelBuyIndex.text = _buyIndex.ToString();
            _buyParam.Clear();
            _buyParam.Add("0", _itemCount.ToString());
            _labelItemCount.text = ScriptLocalization.GetWithPara("id_in_stock", _buyParam);
            _labelItemUnitPrice.text = Utils.FormatThousands(_itemUnitPrice.ToString());
        }

        #endregion
    }
