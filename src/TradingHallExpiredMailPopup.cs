/*
 * Shows an expired exchange-hall listing from a mail. On each show, Init reads the mail's exchange
 * id and quantity, looks up the exchange and item config, and fills in the name, enhancement
 * suffix, count and icon. The stored enhancement level is passed to the item tips, and the skip
 * button closes the popup and opens the exchange hall.
 */
using UnityEngine;
using System.Collections;

public class TradingHallExpiredMailPopup : BaseReportPopup
{
    #region Fields
    
    public ItemIconRenderer itemIconRender;
    public UIScrollView reportScrollView;
    public UILabel expiredItemName;
    public UILabel expiredItemCount;
    private UIButton _btnSkip;
    private int _enhanced;
    #endregion
    
    #region Methods / functions
    
    #region Inherit from UI.Dialog
    
    private void Init()
    {
        BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null, true, false, string.Empty);

        _btnSkip = btnCollectionBase.GetComponentInChildren<UIButton>();

        if (_btnSkip)
        {
            // The skip button is enabled only while the exchange switch on PlayerData is on.
            _btnSkip.isEnabled = PlayerData.inst.ExchangeSwitch;
        }

        // Both keys must be present; a value that fails to parse leaves its variable at 0.
        var dataHT = param.mail.data["data"] as Hashtable;
        if (dataHT != null && dataHT.ContainsKey("exchange_id") && dataHT.ContainsKey("quantity"))
        {
            int exchangeId = 0, quantity = 0;
            int.TryParse(dataHT["exchange_id"].ToString(), out exchangeId);
            int.TryParse(dataHT["quantity"].ToString(), out quantity);
            var exchangeInfo = ConfigManager.inst.DB_ExchangeHall.Get(exchangeId);
            if (exchangeInfo != null)
            {
                ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(exchangeInfo.itemId);
                if (itemInfo != null)
                {
                    expiredItemName.text = itemInfo.LocName;
                    // Example: enhancement 3 and quantity 5 give the item name with "+3" appended
                    // and the count "X5".
                    if (exchangeInfo.Enhanced > 0)
                        expiredItemName.text += string.Format("+{0}", exchangeInfo.Enhanced);
                    expiredItemCount.text = "X" + quantity.ToString();
                    // Kept for the item tips; set only when the item config is found.
                    _enhanced = exchangeInfo.Enhanced;
                    EquipmentManager.Instance.ConfigQualityLabelWithColor(expiredItemName, itemInfo.Quality);
                }
                itemIconRender.SetData(exchangeInfo.itemId, string.Empty, false);
                // The collection buttons are shown only when the exchange entry exists.
                NGUITools.SetActive(btnCollectionBase, true);
            }
        }



        reportScrollView.ResetPosition();
        reportScrollView.restrictWithinPanel = true;
        reportScrollView.InvalidateBounds();
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Init();
    }
    #endregion

    /// <summary>
    /// Closes the popup first, then calls TradingHallPayload.ShowFirstScene with 1.
    /// </summary>
    public void OnSkipBtnPressed()
    {
        OnCloseBtnPressed();
        TradingHallPayload.Instance.ShowFirstScene(1);
    }

    public void OnCloseBtnPressed()
    {
        UI.UIManager.inst.ClosePopup(ID, null);
    }

    public void OnItemPress()
    {
        if (itemIconRender == null)
        {
            return;
        }
        int enhance = _enhanced;
        Utils.DelayShowTip(itemIconRender.ItemId, itemIconRender.transform, 0, 0, enhance);
    }

    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public void OnItemClick()
    {
        if (itemIconRender == null)
        {
            return;
        }
        int enhance = _enhanced;
        Utils.ShowItemTip(itemIconRender.ItemId, itemIconRender.transform, 0, 0, enhance);
    }
    
    #endregion
}
