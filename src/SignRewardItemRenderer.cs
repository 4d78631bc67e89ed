/*
 * Fills one reward cell from a drop entry and shows the item tooltip on press or click.
 */
using UnityEngine;

public class SignRewardItemRenderer : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;
    public UILabel m_ItemCount;
    public UITexture m_Background;

    private ItemStaticInfo m_ItemStaticInfo;
    private DropMainData m_DropMainData;
    private int m_ItemId;

    /// <summary>
    /// Looks up the item by ItemId and shows MinValue as the count, e.g. "x 5"; both getters return
    /// null until this has run.
    /// </summary>
    public void SetData(DropMainData dropMainData)
    {
        m_DropMainData = dropMainData;
        m_ItemStaticInfo = ConfigManager.inst.DB_Items.GetItem(dropMainData.ItemId);
        m_ItemId = dropMainData.ItemId;
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ItemStaticInfo.ImagePath, null, true, false, string.Empty);
        Utils.SetItemName(m_ItemName, m_ItemStaticInfo.internalId);
        Utils.SetItemBackground(m_Background, m_ItemStaticInfo.internalId);
        m_ItemCount.text = "x " + dropMainData.MinValue.ToString();
    }

    public ItemStaticInfo GetItemStaticInfo()
    {
        return m_ItemStaticInfo;
    }

    public DropMainData GetDropMainData()
    {
        return m_DropMainData;
    }

    /// <summary>
    /// Press starts a delayed tip anchored on the background and release stops it; click shows the
    /// tip at once.
    /// </summary>
    public void OnItemPress() {
        Utils.DelayShowTip(m_ItemId, m_Background.transform);
    }

    public void OnItemRelese() {
        Utils.StopShowItemTip();
    }

    public void OnItemClick() {
        Utils.ShowItemTip(m_ItemId, m_Background.transform);
    }
}
