/*
 * Popup for a single shop item. It shows the icon, name, description, unit and batch price and
 * owned count, and offers buying one, buying a batch of Count, and using. OnOpen stores the
 * ShopStaticInfo and callback, fills the UI and subscribes to item data events; every change or
 * removal refreshes the whole UI. OnClose unsubscribes and releases the icon texture. Using
 * happens directly, or after a confirm popup showing WarningContent when IsShowWarning is set.
 */
using System;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

/// <summary>
/// This UI is use for show one consumable item on list, it just permit to buy and use the item. It is
/// a temporary solary of the lack of buy and use function of the realy item dialog.
/// 
/// 1) step by item id ,find out static info of the item
/// 2) apply data into UI
/// </summary>
public class StoreBuyAndUseDialog : Popup
{
    public UILabel m_ItemName;

    public UILabel m_Description;

    public UILabel m_Price;

    public UILabel m_OwnCount;

    public UIButton m_UseButton;

    public UITexture m_Icon;

    public Texture2D m_MissingIcon;

    public UILabel m_totalPrice;    

    /// <summary>
    /// Set by the opener to require confirmation before use; NonSerialized keeps Unity from saving
    /// it with the object.
    /// </summary>
    [System.NonSerialized]
    public bool IsShowWarning = false;
    [System.NonSerialized]
    public string WarningContent = string.Empty;

    /// <summary>
    /// Colour of the owned count, turned into an RGB value for NGUI's colour tag.
    /// </summary>
    private Color32 GOLD_COLOR = new Color32(246, 203, 01, 255);

    public class StoreBuyAndUseDialogParamer : PopupParameter
    {
        public ShopStaticInfo shopStaticInfo;

        public System.Action<bool, object> onUsecallBackFun;
    }

    private ShopStaticInfo info;

    public Action<bool, object> onUsecallBackFun;

    /// <summary>
    /// Batch size for OnBuy5 and the total price label.
    /// </summary>
    private int Count = 5;

    #region Show & Close

    public void OnShowPopup()
    {
        DBManager.inst.DB_Item.onDataChanged += OnConsumableCountChanged;
        DBManager.inst.DB_Item.onDataRemoved += OnConsumableCountChanged;
    }

    public void OnClosePopup()
    {
        DBManager.inst.DB_Item.onDataChanged -= OnConsumableCountChanged;
        DBManager.inst.DB_Item.onDataRemoved -= OnConsumableCountChanged;
    }

    #endregion

    #region Buttons Event

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        StoreBuyAndUseDialogParamer param = orgParam as StoreBuyAndUseDialogParamer;
        info = param.shopStaticInfo;
        this.onUsecallBackFun = param.onUsecallBackFun;
        UpdateNewUI();
        OnShowPopup();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        OnClosePopup();
        BuilderFactory.Instance.Release(m_Icon);
    }

    private void OnConsumableCountChanged(int itemId)
    {
        UpdateNewUI();
    }

    /// <summary>
    /// Close this popup
    /// </summary>
    public void OnCloseBtnPress()
    {
        UIManager.inst.ClosePopup(this.ID);
    }

    /// <summary>
    /// Buy a batch of the item
    /// </summary>
    public void OnBuy5()
    {
        UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
        // The purchase is made only when ItemBag reports the shop item can be bought. No callback
        // is passed, so the labels refresh only through the DB_Item events subscribed in
        // OnShowPopup.
        if (ItemBag.Instance.CheckCanBuyShopItem(info.ID))
        {
            ItemBag.Instance.BuyShopItem(info.internalId, Count, null, null);
        }
    }

    /// <summary>
    /// Buy one item
    /// </summary>
    public void OnBuy()
    {
        UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
        if (ItemBag.Instance.CheckCanBuyShopItem(info.ID))
        {
            ItemBag.Instance.BuyShopItem(info.internalId,1, null, null);
        }
    }

    /// <summary>
    /// Use the consumable item
    /// </summary>
    public void OnUse()
    {
        if (IsShowWarning == false)
        {
            // Without a warning, the item is used at once and onUsecallBackFun receives the
            // result.
            ItemBag.Instance.UseItem(info.Item_InternalId, 1, null, onUsecallBackFun);
            return;
        }

        string rightLabel = ScriptLocalization.Get("shop_buy_yesbtlabel", true);
        string leftLabel = ScriptLocalization.Get("shop_buy_nobtlabel", true);
        string title = ScriptLocalization.Get("boost_replace_title", true);

        DoubleButtonPopup.Parameter parameter = new DoubleButtonPopup.Parameter();
        parameter.setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT;
        parameter.title = title;
        parameter.leftButtonText = leftLabel;
        parameter.leftButtonClickEvent = null;
        parameter.rightButtonText = rightLabel;
        // Only the right button gets a handler: BackConfirm, which performs the use.
        parameter.rightButtonClickEvent = BackConfirm;
        parameter.description = WarningContent;
        UIManager.inst.OpenPopup("DoubleButtonPopup", parameter);
    }

    private void BackConfirm()
    {
        ItemBag.Instance.UseItem(info.Item_InternalId, 1, null, null);
    }
    #endregion

    #region Update UI
    private void UpdateNewUI()
    {
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(info.Item_InternalId);

        string path = string.Format("Texture/ItemIcons/{0}", info.Image);
        // The icon path is the item icon folder plus the shop entry's Image name.
        BuilderFactory.Instance.HandyBuild(m_Icon, path, null);

        m_ItemName.text = ScriptLocalization.Get(item.Loc_Name_Id, true);
        m_Description.text = ScriptLocalization.Get(item.Loc_Description_Id, true);

        m_Price.text = ItemBag.Instance.GetShopItemPrice(info.ID) + "";

        if(m_totalPrice != null)
        {
            // Example: a unit price of 20 with Count 5 shows 100.
            m_totalPrice.text = (ItemBag.Instance.GetShopItemPrice(info.ID) * Count) + "";
        }        

        uint goldColor = Utils.GetRGBFromColor32(GOLD_COLOR);
        var ownCount = ItemBag.Instance.GetShopStaticQuanlity(info.ID);
        // The colour value is written in hex inside NGUI's [..] colour tag, and [-] ends the
        // colouring.
        m_OwnCount.text = string.Format("Own: [{0}]{1}[-]", goldColor.ToString("X2"), ownCount);

        if(this.m_UseButton != null)
        {
            // Use is enabled only when at least one is owned and ItemBag allows this shop item to
            // be used from the store.
            if(ownCount > 0 && ItemBag.CanShopItemBeUsedInStore(info))
            {
                this.m_UseButton.isEnabled = true;
            }
            else
            {
                this.m_UseButton.isEnabled = false;
            }
        }
    }

    #endregion
}
