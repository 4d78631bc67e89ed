/*
 * Action menu for the sender of a chat message. OnShow copies the Paramer fields into private
 * fields, keeping the earlier values if the parameter is not a Paramer, then picks the visible
 * buttons and hooks modMail's click, which OnClose unhooks. Each click handler uses the stored
 * uid, name, channel and icon data to open a profile, compose mail, change contacts or blocking,
 * report an avatar or admin, mute, or send a moderation request. Most handlers close the popup.
 * The mute and admin-report handlers close it first and then open a follow-up popup with the same
 * data.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

public class ChatMenuPopup : Popup
{
    public const string POP_TYPE = "Chat/ChatMenuPopup";

    public class Paramer : PopupParameter
    {
        public long personalChannelId;
        public long personalUid;
        public string personalName;
        public string senderCustomIcon;
        public int personMuteAdmin;
        public int personIcon;
        public string content;
    }

    public UIButton buttonReportIcon;
    public UIButton muteBtn;
    public UIButton reportAdminBtn;
    public UIButton blockBtn;
    public UIButton unblockBtn;
    public UIButton modMail;

    public UIButton profile;
    public UIButton sendMail;
    public UIButton addContact;
    public UIButton modButton;

    public UIGrid buttonContainer;

    long _personalChannelId;
    long _personalUid;
    string _personalName;
    string _senderCustomIcon;
    int _personMuteAdmin;
    int _personIcon;
    string _content;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Paramer param = orgParam as Paramer;
        if (param != null)
        {
            _personalChannelId = param.personalChannelId;
            _personalUid = param.personalUid;
            _personalName = param.personalName;
            _senderCustomIcon = param.senderCustomIcon;
            _personMuteAdmin = param.personMuteAdmin;
            _personIcon = param.personIcon;
            _content = param.content;
        }

        Show(_personalChannelId, _personalUid, _personalName, _senderCustomIcon, _personMuteAdmin, _personIcon);
        // Added on every show and removed in OnClose, so the two must stay paired to avoid
        // stacking handlers.
        EventDelegate.Add(modMail.onClick, OnModMail);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        EventDelegate.Remove(modMail.onClick, OnModMail);
    }
    

    /// <summary>
    /// A nonzero personMuteAdmin leaves only the report-admin button visible. Otherwise the avatar
    /// report needs a custom icon, mute needs the local user to be a mute admin, and mod mail needs
    /// moderator status. Block and unblock are mutually exclusive, depending on whether the uid is
    /// in the blocking list.
    /// </summary>
    public void Show(long personalChannelId, long personalUid, string personalName, string senderCustomIcon, int personMuteAdmin, int personIcon)
    {
        if (personMuteAdmin != 0)
        {
            reportAdminBtn.gameObject.SetActive(true);
            buttonReportIcon.gameObject.SetActive(false);
            muteBtn.gameObject.SetActive(false);
            modMail.gameObject.SetActive(false);
            blockBtn.gameObject.SetActive(false);
            unblockBtn.gameObject.SetActive(false);
            profile.gameObject.SetActive(false);
            sendMail.gameObject.SetActive(false);
            addContact.gameObject.SetActive(false);
            modButton.gameObject.SetActive(false);
        }
        else
        {
            buttonReportIcon.gameObject.SetActive(!string.IsNullOrEmpty(senderCustomIcon));
            muteBtn.gameObject.SetActive(PlayerData.inst.userData.isMuteAdmin);
            reportAdminBtn.gameObject.SetActive(personMuteAdmin == 1 ? true : false);
            modMail.gameObject.SetActive(PlayerData.inst.moderatorInfo.IsModerator);
            blockBtn.gameObject.SetActive(!DBManager.inst.DB_Contacts.blocking.Contains(personalUid));
            unblockBtn.gameObject.SetActive(DBManager.inst.DB_Contacts.blocking.Contains(personalUid));
            profile.gameObject.SetActive(true);
            sendMail.gameObject.SetActive(true);
            addContact.gameObject.SetActive(true);
            modButton.gameObject.SetActive(true);
        }

        // Repositions the grid after the visibility changes so hidden buttons leave no gaps.
        buttonContainer.repositionNow = true;
        buttonContainer.Reposition();

    }

    /// <summary>
    /// Closes this popup by its own ID.
    /// </summary>
    public void Hide()
    {
        OnCloseClick();
    }

    public void OnUserProfileClick()
    {
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail",
            new PlayerProfileDlgDetail.Parameter()
            {
                uid = _personalUid
            },
            true,
            true,
            true);

        Hide();
    }

    public void OnSendMailClick()
    {
        PlayerData.inst.mail.ComposeMail(new List<string>() { _personalName });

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

    public void OnUnBlockClick()
    {
        ContactManager.UnblockUser(_personalUid);
        Hide();
    }

    public void OnCloseClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Opens a confirm box and hides this menu at once. Confirming later calls OnConfirmReportIcon,
    /// which still reads _personalUid from this instance.
    /// </summary>
    public void OnReportBtnClicked()
    {
        string title = ScriptLocalization.Get("id_uppercase_report");
        string content = ScriptLocalization.Get("player_profile_avatar_report_confirm_description");

        MessageBoxWith1Button.Parameter param = new MessageBoxWith1Button.Parameter();

        param.Title = title;
        param.Content = content;
        param.Okay = ScriptLocalization.Get("id_uppercase_confirm");
        param.OkayCallback = OnConfirmReportIcon;

        UIManager.inst.OpenPopup("MessageBoxWith1Button", param);

        Hide();
    }

    /// <summary>
    /// The mute popup is opened in the request callback without checking its success flag, so it
    /// opens once the basic-info request completes.
    /// </summary>
    public void OnMuteBtnClicked()
    {
        UIManager.inst.ClosePopup(ID);
        HubPort getPlayerInfoPort = MessageHub.inst.GetPortByAction("Player:loadUserBasicInfo");
        Hashtable postData = new Hashtable();
        postData["target_uid"] = _personalUid;
        getPlayerInfoPort.SendRequest(postData, (bool arg1, object arg2) =>
        {
            UIManager.inst.OpenPopup("Chat/ChatMutePopup", new ChatMutePopup.Paramer()
            {
                personalChannelId = _personalChannelId,
                personalName = _personalName,
                senderCustomIcon = _senderCustomIcon,
                personalUid = _personalUid

            });
        });
    }

    protected void OnConfirmReportIcon()
    {

        Hashtable postData = new Hashtable();
        postData.Add("report_uid", _personalUid);

        RequestManager.inst.SendRequest("Player:reportIcon", postData, OnReportCallback);
    }

    /// <summary>
    /// Only a successful result shows a toast; a failure shows nothing.
    /// </summary>
    protected void OnReportCallback(bool result, object data)
    {
        if (result)
        {
            UIManager.inst.toast.Show(ScriptLocalization.Get("toast_avatar_report_success"));
        }
    }

    public void OnReportAdminBtnClicked()
    {
        UIManager.inst.ClosePopup(ID);
        UIManager.inst.OpenPopup("Chat/ChatReportAdminPopup", new ChatReportAdminPopup.Paramer()
        {
            personalChannelId = _personalChannelId,
            personalName = _personalName,
            senderCustomIcon = _senderCustomIcon,
            personalUid = _personalUid,
            personMuteAdmin = _personMuteAdmin,
            personIcon = _personIcon
        });
    }

    /// <summary>
    /// Sends the target uid together with the message content stored from the parameter; the popup
    /// closes only on success.
    /// </summary>
    public void OnModClicked()
    {
        RequestManager.inst.SendRequest("Player:mod", new Hashtable()
        {
            {"opp_uid", _personalUid},
            {"content", _content}
        }, (bool ret, object orgData) =>
        {
            if (ret)
            {
                UIManager.inst.ClosePopup(ID);
            }
        });
    }

    /// <summary>
    /// Closes the topmost popup instead of closing by ID.
    /// </summary>
    public void OnModMail()
    {
        List<string> names = new List<string>();
        names.Add(_personalName);
        PlayerData.inst.mail.SendModMail(_personalUid, names);

        UI.UIManager.inst.CloseTopPopup();
    }
}
