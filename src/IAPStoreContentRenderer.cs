/*
 * One reward tile: fills the icon, rarity background, name and count from an item's static info,
 * and keeps the item id for the tip handlers. Press schedules a delayed item tip, release stops
 * it, and click shows it at once, all anchored on the border texture.
 */
using UnityEngine;

public class IAPStoreContentRenderer : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;
    public UILabel m_ItemCount;
    public UITexture border;

    private int itemId;
    public void SetData(ItemStaticInfo itemStaticInfo, int itemCount)
    {
        // Stored so the press and click handlers can show the tip later; it stays 0 until SetData
        // runs.
        itemId = itemStaticInfo.internalId;
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, itemStaticInfo.ImagePath);
        Utils.SetItemBackground(border, itemStaticInfo.internalId);
        Utils.SetItemName(m_ItemName, itemStaticInfo.internalId);
        m_ItemCount.text = itemCount.ToString();
    }

    public void OnClickHandler()
    {
        Utils.ShowItemTip(itemId, border.transform);
    }

    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    /// <summary>
    /// Pairs with OnReleaseHandler, which stops the delayed tip.
    /// </summary>
    public void OnPressHandler()
    {
        Utils.DelayShowTip(itemId,border.transform);
    }
}
