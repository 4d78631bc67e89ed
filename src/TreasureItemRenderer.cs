/*
 * Fills one reward cell. SetData looks up the item's static info and fills the icon, the name, an
 * "x count" label and the background; click, press and release then show, delay or stop the item
 * tooltip anchored at border.
 */
using UnityEngine;

public class TreasureItemRenderer : MonoBehaviour {
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;
    public UILabel m_ItemCount;

    public Transform border;
    public UITexture background;
    
    ItemStaticInfo m_ItemInfo;
    
    public void SetData(DropMainData dropMainData)
    {
        // A drop entry shows its minimum amount, so MinValue 5 displays "x 5".
        SetData(dropMainData.ItemId, dropMainData.MinValue);
    }

    public void SetData(int itemId, int count)
    {
        m_ItemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
        SetItemData(m_ItemInfo, count);
    }
    
    public void OnItemClick()
    {
        // m_ItemInfo stays null until SetData has run, so a tap on an empty cell does nothing.
        if (m_ItemInfo != null)
            Utils.ShowItemTip(m_ItemInfo.internalId, border);
    }
    
    public void OnItemPress()
    {
        if (m_ItemInfo != null)
            Utils.DelayShowTip(m_ItemInfo.internalId, border);
    }
    
    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }
    
    public ItemStaticInfo ItemInfo
    {
        get
        {
            return m_ItemInfo;
        }
    }
    
    
    void SetItemData(ItemStaticInfo itemInfo, int count)
    {
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, itemInfo.ImagePath, null, true);

        Utils.SetItemName(m_ItemName, itemInfo.internalId);

        m_ItemCount.text =  "x " + count.ToString();

        Utils.SetItemBackground(background, itemInfo.internalId);
    }
}
