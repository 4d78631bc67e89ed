/*
 * Shows one drop entry's icon, name, description, background and MinValue count, with the same
 * tooltip press, release and click handlers as the reward list cells.
 */
using UnityEngine;
using UI;

public class SignSingleRewardPopup : Popup
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;
    public UILabel m_ItemDescription;
    public UILabel m_ItemCount;
    public UITexture m_Background;

    private int m_ItemId;

    public class Parameter : PopupParameter
    {
        public DropMainData dropMainData;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The parameter must be a Parameter carrying a drop entry; its item id is kept for the
        // tooltip handlers.
        var param = orgParam as Parameter;
        m_ItemId = param.dropMainData.ItemId;
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(param.dropMainData.ItemId);
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, item.ImagePath, null, true, false, string.Empty);
        m_ItemCount.text = "x " + param.dropMainData.MinValue.ToString();
        m_ItemDescription.text = item.LocDescription;
        Utils.SetItemBackground(m_Background, item.internalId);
        Utils.SetItemName(m_ItemName, item.internalId);
    }

    /// <summary>
    /// Press schedules a delayed tip at the background; release cancels it.
    /// </summary>
    public void OnItemPress()
    {
        Utils.DelayShowTip(m_ItemId, m_Background.transform);
    }

    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public void OnItemClick() {
        Utils.ShowItemTip(m_ItemId, m_Background.transform);
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
