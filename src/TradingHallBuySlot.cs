/*
 * A list entry for one good in the trading hall, showing its name with enhancement suffix, the
 * total count on sale and an icon tinted by stock and availability. Clicking the slot hands its
 * data to OnCurrentBuySlotClicked. Pressing the icon starts a delayed item tip and releasing calls
 * StopShowItemTip, while clicking shows the tip at once.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

    public class TradingHallBuySlot : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private UILabel _labelItemName;

        [SerializeField]
        private UILabel _labelItemSaleCount;

        [SerializeField]
        private UILabel _labelEquipmentEnhanced;

        [SerializeField]
        private ItemIconRenderer _itemIconRenderer;

        private TradingHallData.BuyGoodData _buyGoodData;

        /// <summary>
        /// Index supplied by the owner through SetData and exposed read-only as RealIndex.
        /// </summary>
        private int _realIndex;

        public Action<TradingHallData.BuyGoodData> OnCurrentBuySlotClicked;

        private readonly Dictionary<string, string> _itemCountParam = new Dictionary<string, string>();

        public int RealIndex
        {
            get { return _realIndex; }
        }

        public TradingHallData.BuyGoodData CurBuyGoodData
        {
            get { return _buyGoodData; }
        }
        #endregion

        #region Interface

        public void SetData(TradingHallData.BuyGoodData buyGoodData, int realIndex)
        {
            _buyGoodData = buyGoodData;

            _realIndex = realIndex;

            UpdateUI();
        }

        #endregion

        #region UI Handlers

        public void OnBuySlotClicked()
        {
            // Passes the data even when it is null.
            if (OnCurrentBuySlotClicked != null)
                OnCurrentBuySlotClicked(_buyGoodData);
        }

        public void OnItemPress()
        {
            if (_buyGoodData == null)
                return;

            var enhanced = _buyGoodData.EquipmentEnhanced;

            Utils.DelayShowTip(_buyGoodData.ItemId, transform, _buyGoodData.EquipmentId, 0, enhanced);
        }

        public void OnItemRelease()
        {
            Utils.StopShowItemTip();
        }

        public void OnItemClick()
        {
            if (_buyGoodData == null)
                return;
            
            var enhanced = _buyGoodData.EquipmentEnhanced;

            Utils.ShowItemTip(_buyGoodData.ItemId, transform, _buyGoodData.EquipmentId, 0, enhanced);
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

                _labelItemName.text += _labelEquipmentEnhanced.text;

                _itemCountParam.Clear();
                // The total gets thousands separators and becomes parameter "0" of the
                // "id_available_num" text.
                _itemCountParam.Add("0", Utils.FormatThousands(_buyGoodData.ItemTotalCount.ToString()));
                _labelItemSaleCount.text =  ScriptLocalization.GetWithPara("id_available_num", _itemCountParam);

                EquipmentManager.Instance.ConfigQualityLabelWithColor(_labelItemName, itemStaticInfo.Quality);

                _itemIconRenderer.SetData(_buyGoodData.ItemId, string.Empty, true);
            }

            // Unlike the name block, the tint runs even when the item config lookup returns null.
            // The rule is the same as the buy view's: grey when sold out, normal when available,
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
        #endregion
    }
