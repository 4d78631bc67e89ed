using UnityEngine;

/// <summary>
/// Legend exp using potions' slot
/// </summary>
public class LegendExpUseSlot : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private UITexture m_Icon;
    [SerializeField]
    private UILabel m_Count;

    #endregion

    #region Private data

    ItemStaticInfo m_ItemInfo;
    int m_UseCount;
    System.Action<ItemStaticInfo> m_Callback;

    #endregion

    #region Public function

    /// <summary>
    /// Call this when slot pressed
    /// </summary>
    public void OnSlotPressed()
    {
        // An empty slot passes null. OnRemovePotion ignores null.
        if (m_Callback != null)
        {
            m_Callback(m_ItemInfo);
        }
    }

    /// <summary>
    /// Set slot use count
    /// </summary>
    public void SetData(ItemStaticInfo itemInfo, int useCount, System.Action<ItemStaticInfo> callback)
    {
        m_ItemInfo = itemInfo;
        // The count is shown exactly as given, including 0 for an empty slot.
        m_UseCount = useCount;

        m_Callback = callback;

        UpdateUI();
    }

    /// <summary>
    /// Get item static info
    /// </summary>
    public ItemStaticInfo GetItemStaticInfo()
    {
        return m_ItemInfo;
    }

    /// <summary>
    /// Set use count
    /// </summary>
    public void SetUseCount(int useCount)
    {
        m_UseCount = useCount;
        UpdateUI();
    }

    /// <summary>
    /// Get use count
    /// </summary>
    public int GetUseCount()
    {
        return m_UseCount;
    }

    #endregion

    #region Private function

    /// <summary>
    /// Update UI display
    /// </summary>
    void UpdateUI()
    {
        // A null item shows the empty-slot texture.
        string icon = m_ItemInfo != null ? m_ItemInfo.ImagePath : "Texture/Legend/hero_exp_potion_slot_empty";
        BuilderFactory.Instance.HandyBuild(m_Icon, icon, null);

        SetCount(m_UseCount);
    }

    void SetCount(int count)
    {
        if (m_Count != null)
        {
            m_Count.text = string.Format("x {0}", count);
        }
    }

    #endregion
}
