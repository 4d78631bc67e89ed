/*
 * Lets a player write a complaint about an admin. OnShow copies the target from its parameter, and
 * the report button sends the typed text through MuteAPI, closing the popup once that call's
 * callback runs.
 */
using UnityEngine;
using UI;

/// <summary>
/// Player report admin popup.
/// </summary>
public class ChatReportAdminPopup : Popup
{
	public const string POP_TYPE = "Chat/ChatReportAdminPopup"; 

	public class Paramer : Popup.PopupParameter
	{
		public long personalChannelId;
		public long personalUid;
		public string personalName;
		public string senderCustomIcon;
		public int personMuteAdmin;
		public int personIcon;
	}

	public UIInput contentInputLabel;

	private long _personalChannelId;
	private long _personalUid;
	private string _personalName;
	private string _senderCustomIcon;

	#region Show/Close
	public override void OnShow(UIControler.UIParameter orgParam) {
		base.OnShow (orgParam);	
		Paramer param = orgParam as Paramer;
		// If the parameter is null or of another type, the fields keep whatever values the
		// previous show left.
		if (param != null) { 
			_personalChannelId = param.personalChannelId;
			_personalUid = param.personalUid;
			_personalName = param.personalName;
			_senderCustomIcon = param.senderCustomIcon;
		}
	}

	public override void OnClose(UIControler.UIParameter orgParam) {
		base.OnClose (orgParam);
	}

	#endregion

	#region Event
	public void OnReportAdminBtnClicked() {
		// Empty input returns early, so no blank report is sent and the popup stays open.
		if (string.IsNullOrEmpty (contentInputLabel.value))
			return;
		MuteAPI.ReportAdmin (_personalUid, contentInputLabel.value, delegate() {
			OnCloseBtnClicked ();
		});
	}

	public void OnCloseBtnClicked() {
		UIManager.inst.ClosePopup (ID);
	}
	#endregion
}
