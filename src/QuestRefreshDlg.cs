using System.Collections;
using UI;

/// <summary>
/// Offers to refresh a quest list with a shop item (itemNeed, a shop row id): the player's own
/// item is used, or one is bought and used.
/// </summary>
public class QuestRefreshDlg : Popup
{
    public class Parameter : PopupParameter
    {
        public string titleText;
        public string itemNeed;
    }

    public UILabel m_Title;
    public UILabel m_OwnCount;

    private Parameter m_Parameter;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
        if (m_Parameter == null)
            return;
        m_Title.text = m_Parameter.titleText;
        m_OwnCount.text = ItemBag.Instance.GetShopStaticQuanlity(m_Parameter.itemNeed).ToString();
    }

    public void OnRefreshPressed()
    {
        if (m_Parameter == null)
            return;
        if (ItemBag.Instance.GetShopStaticQuanlity(m_Parameter.itemNeed) > 0)
            ItemBag.Instance.UseItemByShopItemID(m_Parameter.itemNeed, null, OnRefreshed);
        else if (ItemBag.Instance.CheckCanBuyShopItem(m_Parameter.itemNeed, true))
            ItemBag.Instance.BuyAndUseShopItem(m_Parameter.itemNeed, null, OnRefreshed);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void OnRefreshed(bool ret, object data)
    {
        if (ret)
            OnClosePressed();
    }
}
