using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// One day of the sign-in week: its day number and icon, marked as signed (a past day), as today's
/// sign-in still to collect, or plain. Clicking it shows the day's rewards: the single reward's
/// popup, or the list of them.
/// </summary>
public class SignSlot : MonoBehaviour
{
    public UILabel m_Day;
    public UITexture m_Icon;
    public GameObject m_Signed;
    public GameObject m_Today;

    private SignInData m_Data;

    public void SetData(SignInData data, int index)
    {
        m_Data = data;
        m_Day.text = (index + 1).ToString();
        if (data != null && !string.IsNullOrEmpty(data.ImageIcon))
            BuilderFactory.Instance.HandyBuild(m_Icon, Utils.GetUITextPath() + data.ImageIcon, null);
    }

    public void SetPast()
    {
        NGUITools.SetActive(m_Signed, true);
        NGUITools.SetActive(m_Today, false);
    }

    public void SetUnsigned()
    {
        NGUITools.SetActive(m_Signed, false);
        NGUITools.SetActive(m_Today, true);
    }

    public void SetNormal()
    {
        NGUITools.SetActive(m_Signed, false);
        NGUITools.SetActive(m_Today, false);
    }

    public void OnSlotClick()
    {
        if (m_Data == null)
            return;
        List<DropMainData> rewards = m_Data.GetRewardList();
        if (rewards.Count == 1)
            UIManager.inst.OpenPopup("Sign/SignSingleRewardPopup", new SignSingleRewardPopup.Parameter { dropMainData = rewards[0] });
        else if (rewards.Count > 1)
            UIManager.inst.OpenPopup("Sign/SignRewardPopup", new SignRewardPopup.Parameter { items = rewards });
    }
}
