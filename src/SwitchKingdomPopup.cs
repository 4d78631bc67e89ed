/*
 * Confirmation popup that asks whether to enter a kingdom, with the kingdom ID filled into a
 * localized text. A static flag reports whether it is open. The Okay and No buttons close it and
 * run their callback, while closing it any other way runs onNo.
 */
using System;
using UnityEngine;
using I2.Loc;
using UI;

/// <summary>
/// 切換王國對話框
/// </summary>
public class SwitchKingdomPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public int kingdomID;
        public Action onOkay;
        public Action onNo;
    }

    static private bool m_IsOneShowing;
    static public bool IsOneShowing
    {
        get { return m_IsOneShowing; }
    }

    public UILabel m_Content;

    private Parameter m_Parameter;

    private bool m_Clicked = false;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        m_IsOneShowing = true;

        m_Parameter = orgParam as Parameter;
        m_Content.text = string.Format(ScriptLocalization.Get("kingdom_enter_confirm_description", true), m_Parameter.kingdomID);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        m_IsOneShowing = false;
        if (!m_Clicked)
        {
            if (m_Parameter.onNo != null) m_Parameter.onNo();
        }
    }

    public void OnOkay()
    {
        // Set before closing so that, if closing runs OnClose, onNo is not fired as well.
        m_Clicked = true;
        UIManager.inst.ClosePopup(ID, null);
        if (m_Parameter.onOkay != null) m_Parameter.onOkay();
    }

    public void OnNo()
    {
        m_Clicked = true;
        UIManager.inst.ClosePopup(ID, null);
        if (m_Parameter.onNo != null) m_Parameter.onNo();
    }
}
