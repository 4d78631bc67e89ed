/*
 * Shows the last two messages of the kingdom or alliance channel in a HUD strip. Init takes the
 * ChatManager, prefers the alliance channel when it exists, and subscribes to channel, contact,
 * room, user and server events. The isKingdomChannel setter swaps the on and off indicators, moves
 * the onNewMessage hookup to the newly chosen channel and redraws both lines. The new-friend
 * symbol is recomputed from room invitations, applications to the player's rooms and pending
 * contact invitations whenever rooms, contacts or friend status change. Clicks open ChatDlg on the
 * current channel type.
 */
using Chat;
using DB;
using I2.Loc;
using System;
using UI;
using UnityEngine;

public class ChatMiniDlg : Hud
{

    [Serializable]
    protected class Panel
    {
        public UILabel onlineFriendsCount;
        public UILabel unreadMsgCount;
        public Transform newFriendContainer;

        public Transform kingdomChannelOn;
        public Transform kingdomChannelOff;
        public Transform kingdomIcon;

        public Transform allianceChannelOn;
        public Transform allianceChannleOff;
        public Transform allianceIcon;

        public UILabel name1;
        public UILabel name2;
        public UILabel msg1;
        public UILabel msg2;
    }

    ChatManager _chatManager;
    ChatChannel _curChannel;

    private bool _isKingdomChannel = true;

    public bool isKingdomChannel
    {
        get
        {
            return _isKingdomChannel;
        }
        set
        {

            // Returns early on an unchanged value, so Init's request for the kingdom channel while
            // it is already the default runs none of this. Init therefore assigns _curChannel and
            // the handler itself.
            if (_isKingdomChannel == value)
            {
                return;
            }
            _isKingdomChannel = value;

            panel.kingdomChannelOn.gameObject.SetActive(_isKingdomChannel);
            panel.kingdomChannelOff.gameObject.SetActive(!_isKingdomChannel);
            panel.kingdomIcon.gameObject.SetActive(_isKingdomChannel);

            panel.allianceChannelOn.gameObject.SetActive(!_isKingdomChannel);
            panel.allianceChannleOff.gameObject.SetActive(_isKingdomChannel);
            panel.allianceIcon.gameObject.SetActive(!_isKingdomChannel);

            if (_curChannel != null)
            {
                // Detaches from the previous channel before switching.
                _curChannel.onNewMessage -= SetMessage;
            }

            if (_chatManager != null)
            {
                // A kingdom request with no kingdom channel falls to the alliance channel if one
                // exists. If neither exists, _curChannel keeps its previous value.
                if (_isKingdomChannel && _chatManager.kingdomChannel != null)
                {
                    _curChannel = _chatManager.kingdomChannel;

                }
                else if (_chatManager.allianceChannel != null)
                {
                    _curChannel = _chatManager.allianceChannel;
                }


            }
            SetMessage1(_curChannel.GetLastMessage(0));
            SetMessage2(_curChannel.GetLastMessage(1));
            // Assignment rather than += makes SetMessage the only onNewMessage handler on that
            // channel.
            _curChannel.onNewMessage = SetMessage;
        }
    }

    [SerializeField]
    protected Panel panel;

    public void ClearMsg()
    {
        panel.name1.text = string.Empty;
        panel.msg1.text = string.Empty;

        panel.name2.text = string.Empty;
        panel.msg2.text = string.Empty;

        panel.onlineFriendsCount.text = "0";
        panel.unreadMsgCount.text = "0";
    }

    /// <summary>
    /// Ignores its argument and always redraws from the channel's messages at indexes 0 and 1,
    /// which is why callers pass null.
    /// </summary>
    public void SetMessage(ChatMessage message)
    {

        SetMessage1(_curChannel.GetLastMessage(0));
        SetMessage2(_curChannel.GetLastMessage(1));

    }

    /// <summary>
    /// A moderator message with an empty trace shows senderName; any other message shows fullName.
    /// Removing the translate handler before adding it keeps one subscription however often the
    /// line is redrawn.
    /// </summary>
    public void SetMessage1(ChatMessage message)
    {
        if (message != null)
        {
            if (message.isMod && message.traceData.type == ChatTraceData.TraceType.Empty)
                panel.name1.text = string.Format("{0}:", message.senderName);
            else
                panel.name1.text = string.Format("{0}:", message.fullName);
            panel.msg1.text = message.text;
            message.onTranslateEnd -= OnTransEnd;
            message.onTranslateEnd += OnTransEnd;
        }
        else
        {
            panel.name1.text = string.Empty;
            panel.msg1.text = string.Empty;
        }

        EmojiManager.Instance.ProcessEmojiLabel(panel.msg1);
    }

    /// <summary>
    /// Mirrors SetMessage1 for the second line.
    /// </summary>
    public void SetMessage2(ChatMessage message)
    {
        if (message != null)
        {
            if (message.isMod && message.traceData.type == ChatTraceData.TraceType.Empty)
                panel.name2.text = string.Format("{0}:", message.senderName);
            else
                panel.name2.text = string.Format("{0}:", message.fullName);
            panel.msg2.text = message.text;
            message.onTranslateEnd -= OnTransEnd;
            message.onTranslateEnd += OnTransEnd;
        }
        else
        {
            panel.name2.text = string.Empty;
            panel.msg2.text = string.Empty;
        }

        EmojiManager.Instance.ProcessEmojiLabel(panel.msg2);
    }

    /// <summary>
    /// When a translation finishes, both lines are redrawn so the translated text appears.
    /// </summary>
    void OnTransEnd()
    {
        SetMessage(null);
    }
    /// <summary>
    /// Going from kingdom to alliance happens only when an alliance channel exists; going back to
    /// kingdom is unconditional.
    /// </summary>
    public void SwitchChannel()
    {
        if (_chatManager == null)
        {
            return;
        }
        if (isKingdomChannel)
        {
            if (_chatManager.allianceChannel != null)
            {
                isKingdomChannel = false;
            }
        }
        else
        {
            isKingdomChannel = true;
        }
    }

    /// <summary>
    /// Also opens the friend section when there are pending contact invitations.
    /// </summary>
    public void OnNewFriendClick()
    {
        ChatDlg.Parameter param = new ChatDlg.Parameter();

        if (isKingdomChannel)
        {
            param.channelType = ChatDlg.Parameter.ChannelType.kingdom;

        }
        else
        {
            param.channelType = ChatDlg.Parameter.ChannelType.alliance;
        }

        if (DBManager.inst.DB_Contacts.beInvited.Count > 0)
        {
            param.isOpenFriend = true;
        }

        UIManager.inst.OpenDlg("ChatDlg", param);

    }
    public void OnAreaClick()
    {
        ChatDlg.Parameter param = new ChatDlg.Parameter();
        if (isKingdomChannel)
        {
            param.channelType = ChatDlg.Parameter.ChannelType.kingdom;

        }
        else
        {
            param.channelType = ChatDlg.Parameter.ChannelType.alliance;
        }
        UIManager.inst.OpenDlg("ChatDlg", param);
    }


    public void Init()
    {
        _chatManager = GameEngine.Instance.ChatManager;
        if (_chatManager != null)
        {
            ClearMsg();

            // Prefers the alliance channel and loads its group message history.
            if (_chatManager.allianceChannel != null)
            {
                isKingdomChannel = false;
                _curChannel = _chatManager.allianceChannel;
                _curChannel.LoadGroupMessage();
            }
            else if (_chatManager.kingdomChannel != null)
            {
                isKingdomChannel = true;
                _curChannel = _chatManager.kingdomChannel;

            }

            if (_curChannel != null)
            {
                // Set directly here because the setter skips this step when the kingdom channel
                // was already the default.
                _curChannel.onNewMessage = SetMessage;

                SetMessage(_curChannel.GetLastMessage(0));
            }

            PlayerData.inst.onlineFriendsManager.onOnlineFriendStatuesChanged += OnOnlineFriendStatuesChanged;
            DBManager.inst.DB_Contacts.onDataChanged += OnContactsDataChanged;
            DBManager.inst.DB_Contacts.onDataRemoved += OnContactsDataChanged;
            DBManager.inst.DB_User.onDataChanged += OnUserAllianceDataChanged;

            // Assignment replaces any other onRoomChanged handler on the ChatManager.
            _chatManager.onRoomChanged = CheckNotice;
            DBManager.inst.DB_room.onDataChanged += OnRoomChanged;
            DBManager.inst.DB_room.onMemberChanged += OnRoomMemberChanged;
            DBManager.inst.DB_room.onMemberRemoved += OnRoomChanged;

            panel.onlineFriendsCount.text = PlayerData.inst.onlineFriendsManager.onlineFriendCount.ToString();

            MessageHub.inst.GetPortByAction("chat_message").AddEvent(OnNewMessageReceive);
            MessageHub.inst.GetPortByAction("Player:mod").AddEvent(OnMod);

            // The realm history is loaded whichever channel is shown, when kingdomChannel exists.
            if (_chatManager.kingdomChannel != null)
                _chatManager.kingdomChannel.LoadGroupMessage();

        }

        // These subscriptions and the room request below run on every Init, even without a
        // ChatManager.
        GameEngine.Instance.OnGameModeStarted += HandleOnGameModeStarted;

        AllianceManager.Instance.onLeave += HandleOnLeave;

        panel.newFriendContainer.gameObject.SetActive(false);

        // The notice state is refreshed only when the initial chat-room load succeeds.
        MessageHub.inst.GetPortByAction("Chat:getInitChatRooms").SendLoader(null, (bool arg1, object arg2) =>
        {
            if (arg1)
            {
                CheckNotice();
            }
        });
    }

    public void OnNewMessageReceive(object orgData)
    {
        CheckNotice();
    }
    /// <summary>
    /// On a moderation event, the current channel's messages are filtered and both lines are
    /// redrawn.
    /// </summary>
    private void OnMod(object orgSrc)
    {
        if (_curChannel == null)
            return;
        _curChannel.FilterMessage();
 
        SetMessage(null);
    }

    private void CheckNotice()
    {
        // The unread count is always hidden here; only the new-friend symbol can be shown again.
        panel.unreadMsgCount.gameObject.SetActive(false);
        panel.newFriendContainer.gameObject.SetActive(false);

        if (ShowNewFriendSymbol())
        {
            panel.newFriendContainer.gameObject.SetActive(true);
         
        }

    }

    void OnRoomChanged(long roomId)
    {
        CheckNotice();
    }

    void OnRoomMemberChanged(long roomId, long uid)
    {
        CheckNotice();
    }

    /// <summary>
    /// Leaving the alliance forces the kingdom channel.
    /// </summary>
    void HandleOnLeave()
    {
        isKingdomChannel = true;
    }

    /// <summary>
    /// A false flag toggles the channel through SwitchChannel.
    /// </summary>
    void HandleOnGameModeStarted(bool obj)
    {
        if (obj == false)
            SwitchChannel();
    }

    public void OnOnlineFriendStatuesChanged()
    {
        panel.onlineFriendsCount.text = PlayerData.inst.onlineFriendsManager.onlineFriendCount.ToString();
        panel.newFriendContainer.gameObject.SetActive(ShowNewFriendSymbol());
    }

    public void OnContactsDataChanged(long uid)
    {
        panel.onlineFriendsCount.text = PlayerData.inst.onlineFriendsManager.onlineFriendCount.ToString();
        panel.newFriendContainer.gameObject.SetActive(ShowNewFriendSymbol());
    }
    public void OnContactsDataChanged()
    {
        panel.onlineFriendsCount.text = PlayerData.inst.onlineFriendsManager.onlineFriendCount.ToString();
        panel.newFriendContainer.gameObject.SetActive(ShowNewFriendSymbol());
    }
    /// <summary>
    /// Only the local player's record with allianceId 0 forces the kingdom channel.
    /// </summary>
    public void OnUserAllianceDataChanged(long uid)
    {
        if (uid == PlayerData.inst.uid &&
            PlayerData.inst.allianceId == 0)
        {
            isKingdomChannel = true;
        }
    }

    void OnChatRoomMemberChanged(long roomId, long uid)
    {
        CheckNotice();
    }

    /// <summary>
    /// True when any one of the three notice conditions holds.
    /// </summary>
    public bool ShowNewFriendSymbol()
    {
        return ChatRoomManager.HasInviting()
                    || ChatRoomManager.HasApplyingMyRoom() || DBManager.inst.DB_Contacts.beInvited.Count > 0;
    }

    #region override
    public override void OnCreate(UIControler.UIParameter orgParam)
    {

    }

    /// <summary>
    /// Calls base.OnInit rather than base.OnShow and then reruns Init on every show.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
         Debug.Log("=========");
        base.OnInit(orgParam);
        Init();
    }
    #endregion
}
