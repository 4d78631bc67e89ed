/*
 * Popup for muting or unmuting a user. OnShow stores the parameters, shows a name, loads the
 * portrait and subscribes to the Oscillator's per-second event, calling the handler once at once
 * so the label fills straight away. Each tick shows the remaining mute time, or "00:00" if the
 * user is not muted. OnHide unsubscribes. The ban and unban buttons call MuteAPI and close the
 * popup when the call completes.
 */
using DB;
using I2.Loc;
using UI;

public class ChatMutePopup : Popup
{
    public const string POP_TYPE = "Chat/ChatMutePopup";

    public UITexture Sender_userIcon;
    public UILabel nameLabel;
    public UILabel desLabel;

    long _personalChannelId;
    long _personalUid;
    string _personalName;
    string _senderCustomIcon;
    int _personMuteAdmin;
    int _personIcon;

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
        }

        var senderUserData = DBManager.inst.DB_User.Get(_personalUid);
        // An empty name falls back to the user record; if that record is missing too, the label
        // keeps its old text.
        if (string.IsNullOrEmpty(_personalName))
        {
            if (senderUserData != null)
            {
                nameLabel.text = senderUserData.userName;
            }
        }
        else
        {
            nameLabel.text = _personalName;
        }
        CustomIconLoader.Instance.requestCustomIcon(Sender_userIcon, UserData.GetPortraitIconPath(_personIcon), _senderCustomIcon);

        Oscillator.Instance.secondEvent += HandlesecondEvent;

        HandlesecondEvent(0);
    }

    /// <summary>
    /// Leaves the label unchanged while the user record is missing.
    /// </summary>
    void HandlesecondEvent(int obj)
    {
        var senderUserData = DBManager.inst.DB_User.Get(_personalUid);
        if (senderUserData != null)
        {
            if (senderUserData.IsShutUp)
            {
                desLabel.text = Utils.FormatTime(senderUserData.ShutUpLeftTime);
            }
            else
            {
                desLabel.text = "00:00";
            }
        }
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Unsubscribes only while the Oscillator is still available.
        if (Oscillator.IsAvailable)
            Oscillator.Instance.secondEvent -= HandlesecondEvent;
    }

    public void OnCloseBtnClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnUnBanBtnClicked()
    {
        MuteAPI.UnMuteUser(_personalUid, () =>
        {
            OnCloseBtnClicked();
        });
    }

    public void OnBanBtnClicked(int time)
    {
        // The button's time is multiplied by 60 before the call, so 10 becomes 600.
        MuteAPI.MuteUser(_personalUid, time * 60, () =>
        {
            OnCloseBtnClicked();
        });
    }

    public class Paramer : PopupParameter
    {
        public long personalChannelId;
        public long personalUid;
        public string personalName;
        public string senderCustomIcon;
        public int personMuteAdmin;
        public int personIcon;
    }
}
