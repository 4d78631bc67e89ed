/*
 * Shows a popup with a title, a message and up to three buttons. OnOpen keeps the passed Parameter
 * and fills the labels, and the parameter's buttonState flags decide which of the yes, no and ok
 * buttons are active. Each click handler closes the popup through UIManager, runs a callback from
 * the Parameter if one is set, then drops the Parameter.
 */
using System;
using UI;
/// <summary>
/// The Confirmation box with YES, NO and OK buttons.
/// The parameter's buttonState controls which buttons are shown.
/// </summary>
public class ChooseConfirmationBox : UI.Popup
{
	Parameter m_Parameter = null;

	public UILabel title;
    public UILabel message;
	public UILabel leftlabel;
	public UILabel rightlabel;
	public UILabel centerlabel;
	public UIButton yesButton;
    public UIButton noButton;
	public UIButton okButton;
    public ButtonState buttonState = ButtonState.OK_CENTER;

    /// <summary>
    /// Each value is a single bit, so values can be combined. For example, YES_LEFT | NO_RIGHT (2 |
    /// 4 = 6) shows the yes and no buttons and hides ok. NO_BUTTON sets a bit that UpdateUI never
    /// tests, so it shows no button.
    /// </summary>
    public enum ButtonState
    {
        YES_LEFT = 1 << 1,
        NO_RIGHT = 1 << 2,
        OK_CENTER = 1 << 3,
        NO_BUTTON = 1 << 4,
    }
	public class Parameter: UI.Popup.PopupParameter
	{
        public string title;
        public string message;
        public string yesOrOklabel_left = "YES";
		public string nolabel_right = "NO";

		public Action yesOrOkHandler_right = null;
        public Action noHandler_left = null;
		public Action closeHandler = null;

        public ButtonState buttonState = ButtonState.OK_CENTER;
	}

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
		// The as-cast yields null for any parameter that is not a Parameter.
		m_Parameter = orgParam as Parameter;
        UpdateUI();
    }

    void UpdateUI()
    {
        title.text = m_Parameter.title;
		message.text = m_Parameter.message;
		// The centre label reuses the yes/ok text, so the single OK button and the left YES button
		// read the same.
		centerlabel.text = m_Parameter.yesOrOklabel_left;
		leftlabel.text = m_Parameter.yesOrOklabel_left;
        rightlabel.text = m_Parameter.nolabel_right;

        // A button is shown when its bit is set in the parameter's buttonState. The component's
        // own buttonState field is not read here.
        NGUITools.SetActive(yesButton.gameObject, (m_Parameter.buttonState & ButtonState.YES_LEFT) > 0);
        NGUITools.SetActive(noButton.gameObject, (m_Parameter.buttonState & ButtonState.NO_RIGHT) > 0);
        NGUITools.SetActive(okButton.gameObject, (m_Parameter.buttonState & ButtonState.OK_CENTER) > 0);
    }

	void Close()
	{
        UIManager.inst.ClosePopup(ID);
	}

	public void OnCloseHandler()
	{
		Close();
		// Close runs before the callback, so the callback runs with the popup already closed.
		if(m_Parameter.closeHandler != null)
        {
            m_Parameter.closeHandler();
        }
		m_Parameter = null;
	}

	public void OnYesHandler()
	{
		Close();
		if(m_Parameter.noHandler_left != null)
		{
			m_Parameter.noHandler_left();
		}
		m_Parameter = null;
	}

	public void OnNoHandler()
	{
		Close();
		if(m_Parameter.yesOrOkHandler_right != null)
        {
            m_Parameter.yesOrOkHandler_right();
        }
		m_Parameter = null;
	}

	public void OnCenterHandler()
	{
		Close();
		if(m_Parameter.yesOrOkHandler_right != null)
        {
            m_Parameter.yesOrOkHandler_right();
        }
		m_Parameter = null;
	}
}
