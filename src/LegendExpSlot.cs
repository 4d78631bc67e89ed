using UnityEngine;

/// <summary>
/// Legend exp potion slot, tapping this to add exp to hero
/// </summary>
public class LegendExpSlot : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private UITexture m_Icon;
    [SerializeField]
    private UILabel m_Count;
    [SerializeField]
    private UILabel m_Gain;

    #endregion

    #region Private data

    ItemStaticInfo m_ItemInfo;
    System.Action<ItemStaticInfo> m_Callback;

    #endregion

    #region Public function

    /// <summary>
    /// On slot pressed
    /// </summary>
    public void OnSlotPressed()
    {
        // Passes m_ItemInfo without checking it.
        if (m_Callback != null)
        {
            m_Callback(m_ItemInfo);
        }
    }

    /// <summary>
    /// Set potion slot with item static info
    /// </summary>
    public void SetData(ItemStaticInfo itemInfo, System.Action<ItemStaticInfo> callback)
    {
        m_ItemInfo = itemInfo;
        m_Callback = callback;

        UpdateUI();
    }

    /// <summary>
    /// Gets item static info
    /// </summary>
    public ItemStaticInfo GetItemStaticInfo()
    {
        return m_ItemInfo;
    }

    #endregion

    #region Private function

    void UpdateUI()
    {
        // m_ItemInfo must not be null here. SetData with null would throw.
        int count = ItemBag.Instance.GetItemCount(m_ItemInfo.internalId);
        // The label shows the exp of one potion, not the total for the owned count.
        int gain = (int)m_ItemInfo.Value;

        BuilderFactory.Instance.HandyBuild(m_Icon, m_ItemInfo.ImagePath, null);

        SetCount(count);
        SetGain(gain);
    }

    void SetCount(int count)
    {
        if (m_Count != null)
        {
            m_Count.text = string.Format("x {0}", count);
        }
    }

    void SetGain(int gain)
    {
        if (m_Gain != null)
        {
            m_Gain.text = string.Format("+ {0} EXP", Utils.FormatThousands(gain.ToString()));
        }
    }

    #endregion
}
