/*
 * One honor-priced item in the alliance store. SetData stores the store entry and looks up its
 * shop config by item id. UpdateUI then draws the icon, name, background, price and quantity, and
 * turns the price red when the player's honor is below it. Clicking opens the purchase dialog if
 * the player can afford the item, or shows a toast otherwise. Press and release show and hide an
 * item tip anchored on m_border.
 */
using UI;
using UnityEngine;

public class AllianceStoreHonorItem : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemPrice;
    public UILabel m_ItemName;
    public UILabel m_ItemQuantity;
    public Transform m_border;
    public UITexture m_backgroud;
    public int _itemId = 0;
    private DB.AllianceStoreData m_StoreData;
    private AllianceShopInfo m_ShopInfo;

    public void SetData(DB.AllianceStoreData allianceStoreData)
    {
        m_StoreData = allianceStoreData;
        m_ShopInfo = ConfigManager.inst.DB_AllianceShop.GetByInternalId(allianceStoreData.dataKey.itemId);
        UpdateUI();
    }

    public void UpdateUI()
    {
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ShopInfo.ImageIconPath, null, true, false, string.Empty);
        Utils.SetItemName(m_ItemName, m_ShopInfo.ItemId);
        Utils.SetItemBackground(m_backgroud, m_ShopInfo.ItemId);
        m_ItemPrice.text = Utils.FormatThousands(m_ShopInfo.HonorPrice.ToString());
        m_ItemPrice.color = CanBuy() ? new Color(0.95686275f, 0.7921569f, 0.003921569f) : Color.red;
        m_ItemQuantity.text = Utils.FormatThousands(m_StoreData.quantity.ToString());
        // The tip handlers read _itemId, so SetData must run before they are useful.
        _itemId = m_ShopInfo.ItemId;
    }

    public void OnClickHandler()
    {
        Utils.ShowItemTip(_itemId, m_border);
    }
    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }
    public void OnPressHandler()
    {
        Utils.DelayShowTip(_itemId, m_border);
    }
    public void OnItemClick()
    {
        if (CanBuy())
        {
            AllianceHonorBuyDialog.Parameter param = new AllianceHonorBuyDialog.Parameter();
            param.allianceShopInfo = m_ShopInfo;
            param.allianceStoreData = m_StoreData;

            UIManager.inst.OpenPopup("AllianceHonorBuyDialog", param);
        }
        else
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_store_insufficient_honor"));
        }
    }

    /// <summary>
    /// Compares against the player's honor at call time. Calling UpdateUI again after honor changes
    /// recolors the price.
    /// </summary>
    private bool CanBuy()
    {
        return m_ShopInfo.HonorPrice <= PlayerData.inst.userData.currency.honor;
    }
}
