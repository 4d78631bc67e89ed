/*
 * One row of the sell list. It shows a listing's item name with enhancement and an expired marker,
 * the unit price, count and icon, and either retrieve or resell buttons depending on IsValid.
 * SetData stores the listing and subscribes to Oscillator's tick, which redraws the row so an
 * expiring listing switches state. ClearData unsubscribes; the owning view calls it before
 * returning the row to its pool. Button handlers go through TradingHallPayload: retrieve sends the
 * listing back to the server, and resell checks the shelf limit before opening the sell popup.
 * Press, release and click show or hide item tips.
 */
using System;
using UnityEngine;
using UI;
using DB;

public class TradingHallSellGoodSlot: MonoBehaviour
{
    #region Parameter
    [SerializeField]
    UILabel _labelItemName;
    [SerializeField]
    UILabel _labelItemUnitPrice;
    [SerializeField]
    UILabel _labelItemCount;
    [SerializeField]
    UILabel _labelEquipmentEnhanced;
    [SerializeField]
    GameObject _itemInvalidNode;
    [SerializeField]
    ItemIconRenderer _itemIconRenderer;
    [SerializeField]
    public UIButton _buttonValidRetrieve;
    [SerializeField]
    UIButton _buttonInvalidRetrieve;
    [SerializeField]
    UIButton _buttonAgainSell;

    TradingHallData.SellGoodData _sellGoodData;
    int _sellIndex = 0;

    #endregion

    /// <summary>
    /// Invoked from the resell popup's success callback so the owner can react.
    /// </summary>
    public Action OnShelfGoodSuccess;

    public void SetData(TradingHallData.SellGoodData sellGoodData, int sellIndex = 0)
    {
        _sellGoodData = sellGoodData;
        _sellIndex = sellIndex;

        // Removing before adding keeps exactly one subscription when a pooled row is given new
        // data.
        Oscillator.Instance.secondEvent -= OnSecondEvent;
        Oscillator.Instance.secondEvent += OnSecondEvent;

        UpdateUI();
    }

    public void ClearData()
    {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }

    public void OnRetrieveBtnPressed()
    {
        if (_sellGoodData == null)
        {
            return;
        }

        // EquipmentId goes to RetrieveGood, which adds it only when it is positive. The success
        // toast reads _sellGoodData when the reply arrives.
        TradingHallPayload.Instance.RetrieveGood(_sellGoodData.ExchangeId, _sellGoodData.EquipmentId, _sellGoodData.Price, delegate(bool ret, object data)
        {
            if (ret)
            {
                TradingHallPayload.Instance.ShowBasicToast("toast_exchange_hall_expired_item_returned", _sellGoodData.ExchangeId, _sellGoodData.Amount);
            }
        });
    }

    public void OnAgainSellBtnPressed()
    {
        // For example, with a maximum of 10 and 10 valid listings, the limit toast shows and no
        // popup opens. When the config row is missing the maximum is 0, so every attempt is
        // refused.
        if (TradingHallPayload.Instance.CurrentShelfCount >= TradingHallPayload.Instance.MaxShelfCount)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_exchange_hall_listed_items_limit"));
            return;
        }
        // The popup receives the current listing with isResell set, and relays its success through
        // OnShelfGoodSuccess.
        UI.UIManager.inst.OpenPopup("TradingHall/TradingHallSellPopup", new TradingHallSellPopup.Parameter() { isResell = true, sellGoodData = _sellGoodData, onSellSuccess = delegate()
        {
            if (OnShelfGoodSuccess != null)
            {
                OnShelfGoodSuccess();
            }
        } });
    }

    public void OnItemPress()
    {
        if (_sellGoodData == null)
        {
            return;
        }

        var enhanced = _sellGoodData.EquipmentEnhanced;
        // Press starts a delayed tip that OnItemRelease stops, while a click shows the tip at
        // once. Both pass the item id, equipment id, 0 and the enhancement.
        Utils.DelayShowTip(_sellGoodData.ItemId, _itemIconRenderer.transform, _sellGoodData.EquipmentId, 0, enhanced);
    }

    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public void OnItemClick()
    {
        if (_sellGoodData == null)
        {
            return;
        }

        var enhanced = _sellGoodData.EquipmentEnhanced;
        Utils.ShowItemTip(_sellGoodData.ItemId, _itemIconRenderer.transform, _sellGoodData.EquipmentId, 0, enhanced);
    }

    void UpdateUI()
    {
        if (_sellGoodData == null)
        {
            return;
        }

        // Without an item config entry nothing is redrawn, and the buttons keep their last state.
        var itemInfo = ConfigManager.inst.DB_Items.GetItem(_sellGoodData.ItemId);
        if (itemInfo != null)
        {
            _labelItemName.text = itemInfo.LocName;
            if (_sellGoodData.EquipmentEnhanced > 0)
            {
                _labelEquipmentEnhanced.text = "+" + _sellGoodData.EquipmentEnhanced;
            }
            else
            {
                _labelEquipmentEnhanced.text = string.Empty;
            }
            // The enhancement text is also appended to the name. For example, "Sword" with
            // enhancement 5 reads "Sword+5". An expired listing then adds the localized expired
            // text in red markup.
            _labelItemName.text += _labelEquipmentEnhanced.text;
            if (!_sellGoodData.IsValid)
            {
                _labelItemName.text += string.Format("[FF0000]({0})[-]", Utils.XLAT("id_expired"));
            }
            EquipmentManager.Instance.ConfigQualityLabelWithColor(_labelItemName, itemInfo.Quality);
            _labelItemUnitPrice.text = Utils.FormatThousands(_sellGoodData.Price.ToString());
            _labelItemCount.text = _sellGoodData.Amount.ToString();
            // The icon is reloaded only when the item id changes, so the per-tick redraw does not
            // reset it.
            if (_itemIconRenderer.ItemId != _sellGoodData.ItemId)
            {
                _itemIconRenderer.SetData(_sellGoodData.ItemId, string.Empty, true);
            }
            UpdateValidStatus();
        }
    }

    void UpdateValidStatus()
    {
        if (_sellGoodData == null)
        {
            return;
        }

        // An expired listing shows invalid-retrieve and resell; a valid one shows only
        // valid-retrieve.
        NGUITools.SetActive(_buttonInvalidRetrieve.gameObject, !_sellGoodData.IsValid);
        NGUITools.SetActive(_buttonAgainSell.gameObject, !_sellGoodData.IsValid);
        NGUITools.SetActive(_buttonValidRetrieve.gameObject, _sellGoodData.IsValid);
    }

    void OnSecondEvent(int time)
    {
        if (this.gameObject != null)
        {
            // The row is redrawn on every tick, so the expired marker and buttons change as soon
            // as IsValid flips.
            UpdateUI();
        }
    }
}
