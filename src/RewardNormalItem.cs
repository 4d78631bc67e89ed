/*
 * Fills one reward cell either with a name and a picture loaded through BuilderFactory, or with a
 * number given thousands separators; both show the cell and record its type. Clear hides the cell,
 * blanks both labels and releases the picture only when the recorded type is item.
 */
using UnityEngine;

/// <summary>
/// One reward shown in a detail dialog: an item with its name and picture, or a bare value.
/// </summary>
public class RewardNormalItem : MonoBehaviour
{
    public enum RewardType
    {
        none,
        item,
    }

    public UITexture m_Icon;
    public UILabel m_Name;
    public UILabel m_Value;

    /// <summary>
    /// Tells Clear whether the icon holds a built picture; it starts as none, so clearing an unused
    /// cell releases nothing.
    /// </summary>
    private RewardType m_Type = RewardType.none;

    public void SetData(RewardType type, string rewardName, string imagePath)
    {
        m_Type = type;
        gameObject.SetActive(true);
        if (m_Name != null)
        {
            m_Name.text = rewardName;
        }
        if (m_Icon != null)
        {
            BuilderFactory.Instance.HandyBuild(m_Icon, imagePath, null);
        }
    }

    public void SetData(long value, RewardType type)
    {
        m_Type = type;
        gameObject.SetActive(true);
        if (m_Value != null)
        {
            m_Value.text = Utils.FormatThousands(value.ToString());
        }
    }

    public void Clear()
    {
        if (m_Icon != null && m_Type == RewardType.item)
        {
            BuilderFactory.Instance.Release(m_Icon);
        }
        m_Type = RewardType.none;
        if (m_Name != null)
        {
            m_Name.text = string.Empty;
        }
        if (m_Value != null)
        {
            m_Value.text = string.Empty;
        }
        gameObject.SetActive(false);
    }
}
