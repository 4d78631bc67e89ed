/*
 * Shows a per-user action bar for a chat message sender. Show stores the sender's uid and name and
 * sets which optional buttons appear, and each click handler then acts on the stored uid or name
 * and hides the bar. The report path opens a confirm box first: only confirming sends the report
 * request, and only a successful reply shows a toast. Show must run before any click handler,
 * because the handlers read the fields it sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class ChatPopup_ChatBar : MonoBehaviour 
{
    public Chat.ChatDlg chatDlg;
    public UIButton buttonReportIcon;
    public UIButton muteBtn;
    public UIGrid buttonContainer;

    private long _personalChannelId;
    private long _personalUid;
    private string _personalName;

    public void Show(long personalChannelId, long personalUid, string personalName, string senderCustomIcon)
    {
        this.gameObject.SetActive(true);

        _personalChannelId = personalChannelId;
        _personalUid = personalUid;
        _personalName = personalName;

		// The report button appears only when the sender has a custom icon; a null or empty icon
		// hides it.
		buttonReportIcon.gameObject.SetActive(!string.IsNullOrEmpty(senderCustomIcon));
		// The mute button follows the local player's mute-admin flag, not anything about the
		// sender.
		muteBtn.gameObject.SetActive (PlayerData.inst.userData.isMuteAdmin);

        // The grid is laid out again right away, after the two buttons above change visibility.
        buttonContainer.repositionNow = true;
        buttonContainer.Reposition();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

#region Click Event
	public void OnUserProfileClick()
    {
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter() { uid = _personalUid}, true, true, true);
        Hide();
    }

	public void OnSendMailClick()
    {
        PlayerData.inst.mail.ComposeMail(new List<string> { _personalName });
        Hide();
    }

	public void OnAddContactClick()
    {
        ContactManager.AddContact(_personalUid);
        Hide();
    }

	public void OnBlockClick()
    {
        ContactManager.BlockUser(_personalUid);
        Hide();
    }

	public void OnCloseClick()
    {
        Hide();
    }
	//--------Report for sending unappropriate icon
	public void OnReportBtnClicked() {
		string title = ScriptLocalization.Get("id_uppercase_report", true);
		string content = ScriptLocalization.Get ("player_profile_avatar_report_confirm_description",true);
		MessageBoxWith1Button.Parameter p = new MessageBoxWith1Button.Parameter();
		p.Title = title;
		p.Content = content;
		p.Okay = ScriptLocalization.Get ("id_uppercase_confirm", true);
		p.OkayCallback = OnConfirmReportIcon;
		UIManager.inst.OpenPopup("MessageBoxWith1Button",p);
		// The bar hides at once, but the confirm callback is bound to this component and still
		// reads _personalUid, which stays set while hidden.
		Hide ();
	}

	protected void OnConfirmReportIcon()
	{
		Hashtable request = new Hashtable() { { "report_uid", _personalUid } };
		RequestManager.inst.SendRequest("Player:reportIcon", request, OnReportCallback);
	}

	/// <summary>
	/// A failed request shows nothing; only a true result shows the success toast.
	/// </summary>
	protected void OnReportCallback(bool result, object data) {
		if(result)
			UIManager.inst.toast.Show(ScriptLocalization.Get("toast_avatar_report_success",true));
	}
#endregion
}
