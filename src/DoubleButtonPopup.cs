/*
 * Shows a two-button popup whose labels and callbacks come from a Parameter and a SetType bit
 * mask. OnShow copies each field whose flag is set and always takes the close callback. The click
 * handlers run the matching callback and then close the popup by its ID. The left and right
 * handlers also play a confirm and a cancel sound.
 */
using System;
using UI;
using UnityEngine;

/// <summary>
/// Double button popup.
/// Useage: 
/// set parameter: title(Optional), description(must set), leftButtonText, rightButtonText, leftButtonClickEvent, rightButtonClickEvent
/// </summary>
public class DoubleButtonPopup : Popup
{
	private Action onLeftButtonClick;
	private Action onRightButtonClick;

	private Action onCloseButtonClick;

	[SerializeField]
	private Panel panel;

	/// <summary>
	/// Flags for Parameter.setType. BASIC_TYPE is 1 + 2 + 4 + 16 = 23, so the button labels keep
	/// their earlier text; SET_BUTTON_TEXT adds both text bits for 63.
	/// </summary>
	public enum SetType {
		title = 1 << 0,
		description = 1 << 1,
		leftButtonEvent = 1 << 2,
		leftButtonText = 1 << 3,

		rightButtonEvent = 1 << 4,
		rightButtonText = 1 << 5

	}
	public class Parameter : PopupParameter
	{
		public const SetType BASIC_TYPE = SetType.title | SetType.description | SetType.leftButtonEvent | SetType.rightButtonEvent;
		public const SetType SET_BUTTON_TEXT = SetType.title | SetType.description | SetType.leftButtonEvent | SetType.leftButtonText | SetType.rightButtonEvent | SetType.rightButtonText;

		public Action leftButtonClickEvent;
		public Action rightButtonClickEvent;
		public string leftButtonText;
		public string rightButtonText;
		public string description;
		public string title;
		public Action closeButtonCallbackEvent;

		public SetType setType = BASIC_TYPE;
	}
		
	#region Open & Close

	public void OnCloseButtonClick()
	{
		if (onCloseButtonClick != null) {
			onCloseButtonClick();
		}
		UI.UIManager.inst.ClosePopup(ID);
	}

	/// <summary>
	/// Runs the left callback without a sound, unlike OnLeftButtonClick.
	/// </summary>
	public void OnButtonClick()
	{
		if (onLeftButtonClick != null) 
		{
			onLeftButtonClick();
		}
		UI.UIManager.inst.ClosePopup(ID);
	}

	public void OnLeftButtonClick()
	{
		if (onLeftButtonClick != null)
		{
			onLeftButtonClick();
		}

		AudioManager.Instance.PlaySound("sfx_ui_comfirm", false);
		UI.UIManager.inst.ClosePopup(ID);
	}

	public void OnRightButtonClick()
	{
		if (onRightButtonClick != null)
		{
			onRightButtonClick();
		}

		AudioManager.Instance.PlaySound("sfx_ui_cancel", false);
		UI.UIManager.inst.ClosePopup(ID);
	}

	#endregion

	/// <summary>
	/// orgParam must be a DoubleButtonPopup.Parameter: for any other type the as cast gives null,
	/// and the first flag check then throws. Callbacks whose flag is off are not replaced, so a
	/// reused popup keeps an earlier one, while the close callback is replaced on every show.
	/// </summary>
	public override void OnShow(UI.UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		var param = orgParam as DoubleButtonPopup.Parameter;

		if ((param.setType & SetType.title) > 0) {
			panel.LB_title.text = param.title;
		}

		if ((param.setType & SetType.description) > 0) {
			panel.LB_description.text = param.description;
		}

		if ((param.setType & SetType.leftButtonEvent) > 0) {
			onLeftButtonClick = param.leftButtonClickEvent;
		}

		if ((param.setType & SetType.leftButtonText) > 0) {
			panel.LB_leftButtonText.text = param.leftButtonText;
		}

		if ((param.setType & SetType.rightButtonEvent) > 0) {
			onRightButtonClick = param.rightButtonClickEvent;
		}

		if ((param.setType & SetType.rightButtonText) > 0) {
			panel.LB_rightButtonText.text = param.rightButtonText;
		}

		onCloseButtonClick = param.closeButtonCallbackEvent;
	}

	[Serializable]
	protected class Panel
	{
		public UILabel LB_title;
		public UILabel LB_description;
		public UILabel LB_leftButtonText;
		public UILabel LB_rightButtonText;
		public UIButton BTN_leftButton;
		public UIButton BTN_rightButton;
		public UIButton BTN_closeButton;
	}
}
