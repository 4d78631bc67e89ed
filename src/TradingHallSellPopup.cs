/*
 * Fills the sell popup from the SellGoodData in its parameter and recomputes the total whenever
 * either input changes. Price and amount are read back from the input text on every use, with the
 * amount capped by MaxAmount, so the inputs are the only state between showing and selling.
 * Selling sends the listing through TradingHallPayload and, on success, runs onSellSuccess and
 * closes the popup; on failure the payload's error check gets the response.
 */
using System;
using UI;
using UnityEngine;

/// <summary>
/// Puts a good on the trading hall's shelf, or an expired listing back on it (isResell): the
/// player sets the unit price and how many to sell, at most as many as the bag holds (a re-listing
/// keeps its amount).
/// </summary>
public class TradingHallSellPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public bool isResell;
        public TradingHallData.SellGoodData sellGoodData;
        public Action onSellSuccess;
    }

    [SerializeField]
    private UILabel _labelItemName;
    [SerializeField]
    private ItemIconRenderer _itemIconRenderer;
    [SerializeField]
    private UIInput _priceInput;
    [SerializeField]
    private UIInput _amountInput;
    [SerializeField]
    private UILabel _labelTotalPrice;

    private Parameter _parameter;

    public override void OnShow(UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _parameter = orgParam as Parameter;
        // Without a parameter or good the popup stays blank, and the sell button then does
        // nothing.
        if (_parameter == null || _parameter.sellGoodData == null)
            return;
        TradingHallData.SellGoodData good = _parameter.sellGoodData;
        _itemIconRenderer.SetData(good.ItemId);
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(good.ItemId);
        _labelItemName.text = item == null ? string.Empty : item.LocName;
        // A good with no price yet starts with an empty price field; a new listing starts at all
        // the bag holds.
        _priceInput.value = good.Price > 0 ? good.Price.ToString() : string.Empty;
        _amountInput.value = (_parameter.isResell ? good.Amount : MaxAmount).ToString();
        UpdateTotal();
    }

    /// <summary>
    /// A new good sells at most what the bag holds; a re-listing its listed amount.
    /// </summary>
    private int MaxAmount
    {
        get
        {
            TradingHallData.SellGoodData good = _parameter.sellGoodData;
            if (_parameter.isResell)
                return good.Amount;
            return ItemBag.Instance.GetItemCount(good.ItemId);
        }
    }

    private int Price
    {
        get
        {
            int price;
            // Blank, non-numeric or non-positive text reads as 0, which the sell button rejects.
            return int.TryParse(_priceInput.value, out price) && price > 0 ? price : 0;
        }
    }

    private int Amount
    {
        get
        {
            int amount;
            if (!int.TryParse(_amountInput.value, out amount) || amount < 0)
                return 0;
            // The cap applies to the value, not the text: with 3 in the bag, typing 10 totals and
            // sells 3 while the field still shows 10.
            return Mathf.Min(amount, MaxAmount);
        }
    }

    public void OnInputChanged()
    {
        UpdateTotal();
    }

    private void UpdateTotal()
    {
        // The long cast keeps the product from overflowing int: 100000 × 50000 is 5,000,000,000.
        _labelTotalPrice.text = Utils.FormatThousands(((long)Price * Amount).ToString());
    }

    public void OnSellBtnPressed()
    {
        if (_parameter == null || _parameter.sellGoodData == null || Price <= 0 || Amount <= 0)
            return;
        TradingHallData.SellGoodData good = _parameter.sellGoodData;
        int exchangeId = good.ExchangeId;
        // A good without an exchange id is matched to the first exchange-hall row for its item; if
        // none matches, 0 is sent.
        if (exchangeId <= 0)
        {
            ExchangeHallInfo info = FindExchange(good.ItemId);
            exchangeId = info == null ? 0 : info.internalId;
        }
        // The good's earlier price goes along with the new one.
        TradingHallPayload.Instance.SellGood(exchangeId, Price, Amount, good.EquipmentId, _parameter.isResell, good.Price, (ret, data) =>
        {
            if (ret)
            {
                if (_parameter.onSellSuccess != null)
                    _parameter.onSellSuccess();
                OnCloseBtnPressed();
            }
            else
            {
                TradingHallPayload.Instance.CheckErrorMessage(data as System.Collections.Hashtable);
            }
        });
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// The trading hall's row for the item.
    /// </summary>
    private static ExchangeHallInfo FindExchange(int itemId)
    {
        foreach (ExchangeHallInfo info in ConfigManager.inst.DB_ExchangeHall.GetExchangeHallInfoList())
        {
            if (info.itemId == itemId)
                return info;
        }
        return null;
    }
}
