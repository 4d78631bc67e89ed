/*
 * Shows a confirm dialog whose title, body and button label come from a Parameter passed to
 * OnShow, and runs caller-supplied actions when its buttons are pressed. OnShow copies the
 * parameter into private fields and then writes them to the labels. The okay button runs its own
 * callback and then takes the close path.
 */
using System;
using UI;
using UnityEngine;

public class CommonConfirmPopup : Popup
{
	public class Parameter : Popup.PopupParameter
	{
		public string title;

		public string content;

		public string confirmButtonText;

		public Action onOkayCallback;

		public Action onCloseCallback;
	}

	[SerializeField]
	private UILabel panelTitle;

	[SerializeField]
	private UILabel panelContent;

	[SerializeField]
	private UILabel confirmButtonText;

	private string _title;

	private string _content;

	private string _confirmButtonText;

	private Action _onOkayCallback;

	private Action _onCloseCallback;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		CommonConfirmPopup.Parameter parameter = orgParam as CommonConfirmPopup.Parameter;
		// A null or differently typed parameter leaves the fields as they were from the previous
		// show, so the labels and callbacks repeat the last use.
		if (parameter != null)
		{
			this._title = parameter.title;
			this._content = parameter.content;
			this._confirmButtonText = parameter.confirmButtonText;
			this._onOkayCallback = parameter.onOkayCallback;
			this._onCloseCallback = parameter.onCloseCallback;
		}
		this.UpdateUI();
	}

	public void OnOkayButtonClicked()
	{
		if (this._onOkayCallback != null)
		{
			this._onOkayCallback();
		}
		// Confirming also goes through the close handler, so both callbacks fire on okay: the okay
		// callback first, then the close callback, then the popup closes.
		this.OnCloseButtonClicked();
	}

	public void OnCloseButtonClicked()
	{
		if (this._onCloseCallback != null)
		{
			this._onCloseCallback();
		}
		UIManager.inst.ClosePopup(this.ID, null);
	}

	private void UpdateUI()
	{
		this.panelTitle.text = this._title;
		this.panelContent.text = this._content;
		this.confirmButtonText.text = this._confirmButtonText;
	}
}
