/*
 * Shows one gift-log row, setting the date and detail labels from the strings it is given.
 */
using UnityEngine;

public class WonderGiftHistoryItem : MonoBehaviour
{
    [SerializeField]
    protected UILabel m_labelDate;
    [SerializeField]
    protected UILabel m_labelDetail;

    public void setData(string date, string detail)
    {
        m_labelDate.text = date;
        m_labelDetail.text = detail;
    }
}
