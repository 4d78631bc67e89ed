using System;
using System.Collections;
using UI;

/// <summary>
/// Confirms a forced teleport into another kingdom with the kingdom teleport item: it shows how
/// many the player holds and the price, and uses one, or buys and uses one. The request carries
/// the target kingdom and tile; onConfirm gets the server's reply.
/// </summary>
public class ForceTeleportPopup : Popup
{
    public const string SHOPITEM_KINGDOM_TELEPORT = "shopitem_excalibur_war_tele";

    public class Parameter : Popup.PopupParameter
    {
        public Hashtable request;
        public Action<bool, object> onConfirm;
    }

    public UILabel m_ItemCount;
    public UILabel m_Price;
    public UIButton m_UseButton;
    public UIButton m_BuyButton;

    private Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
        int count = ItemBag.Instance.GetItemCountByShopID(SHOPITEM_KINGDOM_TELEPORT);
        if (m_ItemCount != null)
        {
            m_ItemCount.text = count.ToString();
        }
        if (m_Price != null)
        {
            m_Price.text = ItemBag.Instance.GetShopItemPrice(SHOPITEM_KINGDOM_TELEPORT).ToString();
        }
        NGUITools.SetActive(m_UseButton.gameObject, count > 0);
        NGUITools.SetActive(m_BuyButton.gameObject, count <= 0);
    }

    public void OnUseButtonClick()
    {
        if (m_Parameter == null)
        {
            return;
        }
        ItemBag.Instance.UseItemByShopItemID(SHOPITEM_KINGDOM_TELEPORT, m_Parameter.request, m_Parameter.onConfirm);
        UIManager.inst.ClosePopup(ID);
    }

    public void OnBuyButtonClick()
    {
        if (m_Parameter == null)
        {
            return;
        }
        if (ItemBag.Instance.GetShopItemPrice(SHOPITEM_KINGDOM_TELEPORT) > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }
        ItemBag.Instance.BuyAndUseShopItem(SHOPITEM_KINGDOM_TELEPORT, m_Parameter.request, m_Parameter.onConfirm);
        UIManager.inst.ClosePopup(ID);
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
