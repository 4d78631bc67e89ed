using System;
using UI;
using UnityEngine;

/// <summary>
/// Network error box. buttonState bits choose which of the yes, no and OK buttons are shown.
/// </summary>
public class NetErrorBlocker : SystemBlocker
{
    /// <summary>
    /// Button state for this ErrorBlocker
    /// </summary>
    public enum ButtonState
    {
        YES_LEFT = 1 << 1,
        NO_RIGHT = 1 << 2,
        OK_CENTER = 1 << 3,
    }

    // for Interface
    public class Parameter : SystemBlockerParameter {
        public string title;
        public string message;
        /// <summary>
        /// The same text labels both the left and centre buttons.
        /// </summary>
        public string yesOrOklabel_left = "YES";		// for YES_LEFT or OK_CENTER button
		public string nolabel_right = "NO";             // for NO_RIGHT button
		public ButtonState buttonState = ButtonState.OK_CENTER;
        /// <summary>
        /// Despite its name this handler runs for the right (No) and centre buttons, while
        /// noHandler_left runs for the left (Yes) button.
        /// </summary>
        public Action yesOrOkHandler_right;
        public Action noHandler_left;
		public Action closeHandler;					// for close this bocker
    }

    /// <summary>
    /// UI Panel. Show the title, message, yeslabel and noLabel
    /// </summary>
    public UILabel title;
    public UILabel message;
	public UILabel leftlabel;
	public UILabel rightlabel;
	public UILabel centerlabel;

	public UIButton yesButton;
	public UIButton noButton;
	public UIButton okButton;

    // Parameter is for event use, different event will create different Parameter
    private Parameter m_Parameter;

	// default state is OK button
	public ButtonState buttonState = ButtonState.OK_CENTER;

    public override void OnShow(UI.UIControler.UIParameter orgParam) {
		base.OnShow(orgParam);
        m_Parameter = orgParam as Parameter;
        UpdateUI();
    }

    /// <summary>
    /// Updates the user interface.
    /// </summary>
    private void UpdateUI()
    {
		Vector3 tempPos = Vector3.zero;
		// Fixed z of -100 is applied every time the box is shown.
		tempPos.z = -100;

		this.transform.localPosition = tempPos;
        title.text = m_Parameter.title;
        message.text = m_Parameter.message;

		centerlabel.text = m_Parameter.yesOrOklabel_left;
		leftlabel.text = m_Parameter.yesOrOklabel_left;
		rightlabel.text = m_Parameter.nolabel_right;

		NGUITools.SetActive (yesButton.gameObject, (m_Parameter.buttonState & ButtonState.YES_LEFT) > 0);
		NGUITools.SetActive (noButton.gameObject, (m_Parameter.buttonState & ButtonState.NO_RIGHT) > 0);
		NGUITools.SetActive (okButton.gameObject, (m_Parameter.buttonState & ButtonState.OK_CENTER) > 0);

    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    void Close()
    {
        UI.UIManager.inst.HideNetErrorBox();
    }

    #region Component Click

    /// <summary>
    /// Called when component Close button click.
    /// </summary>
    public void OnCloseHandler()
    {
        // The box is hidden before the handler runs, and the parameter is cleared afterward, so a
        // second click throws.
        Close();
        if (m_Parameter.closeHandler != null)
            m_Parameter.closeHandler();
        m_Parameter = null;
    }

    /// <summary>
    /// Called when component Yes button click. (left button click)
    /// </summary>
    public void OnYesHandler()
    {
        Close();
		if (m_Parameter.noHandler_left != null)
			m_Parameter.noHandler_left ();
        m_Parameter = null;
    }

    /// <summary>
    /// Called when component No button click.(right button click)
    /// </summary>
    public void OnNoHandler()
    {
        Close();
		if (m_Parameter.yesOrOkHandler_right != null)
			m_Parameter.yesOrOkHandler_right ();
        m_Parameter = null;
    }

    /// <summary>
    /// Called when component center OK button click.(Center button click)
    /// </summary>
    public void OnCenterHandler()
    {
        Close();
		if (m_Parameter.yesOrOkHandler_right != null)	// Center or left OK
			m_Parameter.yesOrOkHandler_right ();
        m_Parameter = null;
    }

    #endregion
}
