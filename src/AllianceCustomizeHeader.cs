/*
 * Base for collapsible sections of the customize dialog. It holds the alliance data and a change
 * callback, and switches between collapsed and expanded objects. Subclasses fill their own widgets
 * by overriding UpdateUI. SetData calls UpdateUI once, after the panel state is applied.
 */
using System;
using DB;
using UnityEngine;

public class AllianceCustomizeHeader : MonoBehaviour
{
    public GameObject m_Collapsed;
    public GameObject m_Expanded;

    bool m_IsExpanded = false;
    public bool IsExpanded
    {
        get { return m_IsExpanded; }
    }

    DB.AllianceData m_AllianceData;
    Action m_OnChanged;

    public void SetData(DB.AllianceData allianceData, bool expand, Action onChanged)
    {
        m_AllianceData = allianceData;
        m_IsExpanded = expand;

        m_OnChanged = onChanged;

        UpdatePanel();
        UpdateUI();
    }

    protected void FireChangedEvent()
    {
        // Null-checked so a header without a listener can still toggle.
        if(m_OnChanged != null)
        {
            m_OnChanged();
        }
    }

    public void OnHeaderClick()
    {
        m_IsExpanded = !m_IsExpanded;

        UpdatePanel();

        // Fired after the panel switch so the listener lays out the new size.
        FireChangedEvent();
    }

    public AllianceData allianceData
    {
        get { return m_AllianceData; }
    }

    protected virtual void UpdatePanel()
    {
        m_Collapsed.SetActive(!m_IsExpanded);
        m_Expanded.SetActive(m_IsExpanded);
    }

    protected virtual void UpdateUI()
    {
    }

}
