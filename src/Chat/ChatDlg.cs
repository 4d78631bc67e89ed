/*
 * Runs the chat window. A tab chooses the realm channel, the alliance channel, a room list or the
 * contacts. The one open channel is kept in _channel, and its new-message event is attached while
 * it is shown. SelectChannel attaches it and ReleaseChannel detaches it, and every tab switch,
 * hide and close releases first. CheckSilence recomputes _silenced whenever a channel is selected,
 * and that flag blocks both sending and the refresh of the send buttons. Messages are sent either
 * as a megaphone broadcast, after the item is used successfully, or as a group message to the open
 * channel.
 */
using DB;
using UI;
using UnityEngine;

namespace Chat
{
    /// <summary>
    /// The chat dialog: tabs for the realm, the alliance, the player's chat rooms and the contacts;
    /// shows the chosen channel's lines (ChatScrollView) and sends what the player types (with a
    /// megaphone on the realm tab), unless the player is silenced there.
    /// </summary>
    public class ChatDlg : Dialog
    {
        /// <summary>
        /// The megaphone item is used up before a speaker message is sent.
        /// </summary>
        public const string MEGAPHONE_ITEM_ID = "item_megaphone";

        /// <summary>
        /// isOpenFriend overrides channelType and opens the contacts; isOpenMegaphone opens the
        /// megaphone after the tab is set.
        /// </summary>
        public class Parameter : Dialog.DialogParameter
        {
            public enum ChannelType
            {
                kingdom,
                alliance,
                room,
                contact,
            }

            public ChannelType channelType = ChannelType.kingdom;
            public bool isOpenFriend;
            public bool isOpenMegaphone;
        }

        /// <summary>
        /// The tab open last; told to the translation service as where a line is read.
        /// </summary>
        public static Parameter.ChannelType openType = Parameter.ChannelType.kingdom;

        public ChatScrollView chatScrollView;
        public ChatInputContainer inputContainer;
        public ChatRoomViewController roomViewController;
        public GameObject contactContent;

        private ChatManager _chatManager;
        private ChatChannel _channel;
        /// <summary>
        /// Set only by CheckSilence; the flag is read by OnInputChange and OnSendClick.
        /// </summary>
        private bool _silenced;

        public bool isPrivateChannel
        {
            get { return _channel != null && _channel.isPrivate; }
        }

        public override void OnShow(UIControler.UIParameter orgParam)
        {
            base.OnShow(orgParam);
            _chatManager = GameEngine.Instance.ChatManager;
            chatScrollView.onPortaitClick = OnPortaitClick;
            Parameter param = orgParam as Parameter;
            // Because openType is static, opening without a parameter returns to the tab that was
            // open last, even across dialog instances.
            Parameter.ChannelType type = param != null ? param.channelType : openType;
            if (param != null && param.isOpenFriend)
                type = Parameter.ChannelType.contact;
            // Without an alliance the realm is shown.
            if (type == Parameter.ChannelType.alliance && (_chatManager == null || _chatManager.allianceChannel == null))
                type = Parameter.ChannelType.kingdom;
            // The tab opens first so the input container's index is set before the megaphone
            // opens.
            OpenTab(type);
            if (param != null && param.isOpenMegaphone)
                inputContainer.OpenMegaphone();
        }

        public override void OnHide(UIControler.UIParameter orgParam)
        {
            base.OnHide(orgParam);
            // Releasing on hide keeps a hidden dialog from reading incoming messages; close also
            // releases the scroll view and the input.
            ReleaseChannel();
            roomViewController.Hide();
        }

        public override void OnClose(UIControler.UIParameter orgParam)
        {
            base.OnClose(orgParam);
            ReleaseChannel();
            chatScrollView.Release();
            inputContainer.Dispose();
        }

        public void OnTagKingdomButtonClick()
        {
            OpenTab(Parameter.ChannelType.kingdom);
        }

        public void OnTagAllianceButtonClick()
        {
            if (_chatManager != null && _chatManager.allianceChannel != null)
                OpenTab(Parameter.ChannelType.alliance);
        }

        public void OnTagRoomButtonClick()
        {
            OpenTab(Parameter.ChannelType.room);
        }

        public void OnTagContactButtonClick()
        {
            OpenTab(Parameter.ChannelType.contact);
        }

        private void OpenTab(Parameter.ChannelType type)
        {
            // openType is stored even if there is no chat manager and nothing else happens.
            openType = type;
            roomViewController.Hide();
            NGUITools.SetActive(contactContent, type == Parameter.ChannelType.contact);
            NGUITools.SetActive(chatScrollView.gameObject, type != Parameter.ChannelType.contact);
            // The old channel is released before any new one is chosen, so only one subscription
            // exists at a time.
            ReleaseChannel();
            if (_chatManager == null)
                return;
            switch (type)
            {
                case Parameter.ChannelType.kingdom:
                    // The realm uses input index 0, while the alliance and rooms use 1; a uid of 0
                    // selects the group by its channel id.
                    inputContainer.SelectedIndex = 0;
                    SelectChannel(_chatManager.kingdomChannelId, 0L);
                    break;
                case Parameter.ChannelType.alliance:
                    inputContainer.SelectedIndex = 1;
                    SelectChannel(_chatManager.allianceChannelId, 0L);
                    break;
                case Parameter.ChannelType.room:
                    // The room list shows first; picking a room selects its channel.
                    inputContainer.SelectedIndex = 1;
                    chatScrollView.channel = null;
                    roomViewController.Show(_chatManager, null, this);
                    break;
                // Contacts show no channel, and the scroll view is hidden above.
                default:
                    chatScrollView.channel = null;
                    break;
            }
        }

        /// <summary>
        /// Shows a channel: a group by its id, or the talk with the player of that uid.
        /// </summary>
        public void SelectChannel(long channelId, long uid)
        {
            // Releases again because this is also called directly, not only through OpenTab.
            ReleaseChannel();
            _channel = _chatManager != null ? _chatManager.GetChatChannel(channelId, uid) : null;
            if (_channel == null)
            {
                chatScrollView.channel = null;
                return;
            }
            // Attaches the handler before loading and marking read, and runs CheckSilence last
            // because the room check needs _channel.
            _channel.onNewMessage += OnNewMessage;
            _channel.LoadGroupMessage();
            _channel.ReadMessages();
            chatScrollView.channel = _channel;
            CheckSilence();
        }

        /// <summary>
        /// The player may not write while shut up, nor in a room that silenced the player.
        /// </summary>
        public void CheckSilence()
        {
            // Recomputed from scratch each time; for example, shutUpTime 500 at server time 400
            // silences the player, and at 600 it does not.
            _silenced = false;
            UserData user = PlayerData.inst.userData;
            if (user != null && user.shutUpTime > NetServerTime.inst.ServerTimestamp)
                _silenced = true;
            if (_channel != null)
            {
                ChatRoomData room = DBManager.inst.DB_room.GetRoomByChannelId(_channel.channelId);
                ChatRoomMember self;
                // Only a room member whose own status is silence is blocked; channels with no room
                // row skip this check.
                if (room != null && room.members.TryGetValue(PlayerData.inst.uid, out self) && self.status == ChatRoomMember.Status.silence)
                    _silenced = true;
            }
            inputContainer.normalInput.enabled = !_silenced;
            inputContainer.allianceInput.enabled = !_silenced;
            // While silenced, both send buttons are forced off; otherwise CheckBt decides their
            // state from the input.
            if (_silenced)
            {
                inputContainer.normalSendBt.isEnabled = false;
                inputContainer.allianceSendBt.isEnabled = false;
            }
            else
            {
                inputContainer.CheckBt();
            }
        }

        public void OnInputChange()
        {
            if (!_silenced)
                inputContainer.CheckBt();
        }

        public void OnSendClick()
        {
            string text = inputContainer.InputText;
            // Sending is ignored when silenced, when no channel is open, or when the text is
            // empty.
            if (_silenced || _channel == null || string.IsNullOrEmpty(text))
                return;
            // Filters the text once, before either send path, so the megaphone callback captures
            // the filtered text.
            text = IllegalWordsUtils.Filter(text);
            if (inputContainer.IsUseMegahone())
            {
                // The broadcast is sent only if using the item succeeds; it goes through
                // ChatMessageManager, not through the open channel.
                ItemBag.Instance.UseItem(MEGAPHONE_ITEM_ID, null, (ret, data) =>
                {
                    if (ret)
                        ChatMessageManager.SendSpeakerMessage(text);
                });
            }
            else
            {
                ChatMessage message = new ChatMessage();
                message.SetDefaultInfo();
                message.chatText = text;
                _chatManager.SendGroupMessage(_channel.channelId, message, true, true);
            }
            // The input clears at once, without waiting for the item callback.
            inputContainer.Clear();
            inputContainer.CheckBt();
        }

        private void OnNewMessage(ChatMessage message)
        {
            if (_channel == null)
                return;
            // Marks the new message as read because the channel is on screen; the view follows it
            // only if it was already at the bottom.
            _channel.ReadMessages();
            if (chatScrollView.atBottom)
                chatScrollView.SetMessageBottom();
            else
                chatScrollView.OnFrame();
        }

        private void OnPortaitClick(ChatMessage message)
        {
            // Tapping your own portrait opens nothing.
            if (message == null || message.senderUid == PlayerData.inst.uid)
                return;
            UIManager.inst.OpenPopup(ChatMenuPopup.POP_TYPE, new ChatMenuPopup.Paramer()
            {
                personalChannelId = message.senderChannelId,
                personalUid = message.senderUid,
                personalName = message.senderName,
                senderCustomIcon = message.senderCustomIconUrl,
                personMuteAdmin = message.senderMuteAdmin,
                personIcon = message.senderIcon,
                content = message.chatText,
            });
        }

        /// <summary>
        /// Can be called when no channel is held; it always leaves _channel null.
        /// </summary>
        private void ReleaseChannel()
        {
            if (_channel != null)
                _channel.onNewMessage -= OnNewMessage;
            _channel = null;
        }
    }
}
