/*
 * A popup for buying extra build-queue time with one shop item. On open, UpdateUI shows either the
 * limit layout, with need and remaining time strings from Parameter, or the normal layout. DrawBtn
 * then fills the duration and price labels. The buy button checks gold against the price again and
 * closes the popup in both outcomes.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class BuildQueuePopup : Popup
{
    public List<BuildQueueShopItem> shopItems;
    
    //layout
    public GameObject normal;
    public GameObject buildLimit;
    public UILabel needTime;
    public UILabel remainTime;
    public UISprite[] checks;
    public UILabel effectTimeLabel;
    public UILabel goldCostLabel;
    /// <summary>
    /// Holds one shop key; every lookup reads items[0].
    /// </summary>
    private List<string> items = new List<string>() { "shopitem_build_queue_middle" };
    /// <summary>
    /// Multiplies both the displayed duration and the price; for example, a price of 500 with
    /// buyCount 1 gives 500.
    /// </summary>
    private int buyCount = 1;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        UpdateUI(orgParam as Parameter);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(null);
    }

    public void UpdateUI(Parameter param)
    {
        if (param != null && param.showLimit)
        {
            buildLimit.SetActive(true);
            normal.SetActive(false);
            needTime.text = param.needTimeString;
            remainTime.text = param.remainTimeString;
        }
        else
        {
            buildLimit.SetActive(false);
            normal.SetActive(true);
        }

        DrawBtn();
    }

    private void DrawBtn()
    {
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData(items[0]);
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(info.Item_InternalId);
        effectTimeLabel.text = FormatTimeDDHH((int)itemInfo.Value * buyCount);
        int price = ItemBag.Instance.GetShopItemPrice(items[0]) * buyCount;
        goldCostLabel.text = price.ToString();
        // The price shows red when it exceeds the player's currency and yellow otherwise, so an
        // equal amount counts as affordable.
        if (price > PlayerData.inst.hostPlayer.Currency)
        {
            goldCostLabel.color = Color.red;
        }
        else
        {
            goldCostLabel.color = Color.yellow;
        }
    }
    
    /// <summary>
    /// buy build queue
    /// </summary>
    public void OnBuyQueueBtnClick()
    {
        int price = ItemBag.Instance.GetShopItemPrice(items[0]) * buyCount;
        // Checked against the currency at click time. When gold is short, the popup closes before
        // the not-enough-gold tip appears.
        if (price > PlayerData.inst.hostPlayer.Currency)
        {
            OnCloseBtnClicked();
            Utils.ShowNotEnoughGoldTip();    
            return;
        }
        ItemBag.Instance.BuyAndUseShopItem(items[0], null, null, buyCount);
        OnCloseBtnClicked();
    }
    
    public void OnToggleChange()
    {
    }
    
    private int SelectedIndex
    {
        get
        {
            int index = 0;
            // Returns the first check whose alpha is above zero, or 0 when none is.
            for(int i = 0; i < checks.Length; i++)
            {
                if(checks[i].alpha > 0)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
    }
    
    public void OnCloseBtnClicked()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }

    private string FormatTimeDDHH(int time)
    {
        // Returns the localized "id_2_days" text followed by " /".
        return Utils.XLAT("id_2_days") + " /";
    }
    
    public class Parameter : Popup.PopupParameter
    {
        public bool showLimit = false;
        public string needTimeString;
        public string remainTimeString;
        public int buyCount;
    }
}
