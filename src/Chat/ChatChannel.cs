using System;
using System.Collections.Generic;
using Rtm.Connection;

namespace Chat
{
    /// <summary>
    /// One chat channel: the realm's, the alliance's, a chat room's (channelId is the push group),
    /// or a talk with one player (uid is that player's, channelId the player's push channel). Keeps
    /// the lines shown, oldest first, counts those not read yet, and loads the history once.
    /// </summary>
    public class ChatChannel
    {
        public const int HISTORY_COUNT = 30;
        public const int MAX_MESSAGE_COUNT = 200;

        public long channelId;
        public long uid;
        public string channelName = string.Empty;

        public List<ChatMessage> messages = new List<ChatMessage>();
        public int unreadCount;

        /// <summary>
        /// Raised for each line added, and with the newest line once the history is in.
        /// </summary>
        public Action<ChatMessage> onNewMessage;

        private bool _historyRequested;

        public ChatChannel(long channelId, long uid, string channelName)
        {
            this.channelId = channelId;
            this.uid = uid;
            this.channelName = channelName;
        }

        public bool isPrivate
        {
            get { return uid != 0; }
        }

        /// <summary>
        /// The index-th line from the newest (0 is the newest); null when there are not so many.
        /// </summary>
        public ChatMessage GetLastMessage(int index)
        {
            int i = messages.Count - 1 - index;
            if (i < 0 || i >= messages.Count)
                return null;
            return messages[i];
        }

        /// <summary>
        /// Adds a line unless its sender is hidden from the player; a line from another player
        /// counts as unread.
        /// </summary>
        public bool AddMessage(ChatMessage message)
        {
            if (ChatUtils.CheckMessageShouldHide(message))
                return false;
            messages.Add(message);
            if (messages.Count > MAX_MESSAGE_COUNT)
                messages.RemoveAt(0);
            if (message.senderUid != PlayerData.inst.uid)
                unreadCount++;
            if (onNewMessage != null)
                onNewMessage(message);
            return true;
        }

        public void ReadMessages()
        {
            unreadCount = 0;
        }

        /// <summary>
        /// Drops the lines of players the player blocks or mutes.
        /// </summary>
        public void FilterMessage()
        {
            messages.RemoveAll(ChatUtils.CheckMessageShouldHide);
        }

        /// <summary>
        /// Asks once for the channel's latest lines; they go before the lines already here. Not
        /// before the push connection holds: the request would be dropped unanswered.
        /// </summary>
        public void LoadGroupMessage()
        {
            if (_historyRequested || channelId == 0 || !PushManager.inst.IsConnected)
                return;
            _historyRequested = true;
            if (isPrivate)
                PushManager.inst.PersenalHistoryMessage(channelId, HISTORY_COUNT, -1, OnHistory);
            else
                PushManager.inst.GroupHistoryMessage(channelId, HISTORY_COUNT, -1, OnHistory);
        }

        private void OnHistory(MsgResult result)
        {
            if (result == null || result.Msgs == null)
            {
                _historyRequested = false;
                return;
            }
            List<ChatMessage> history = new List<ChatMessage>();
            // The answer comes newest first.
            for (int i = result.Msgs.Count - 1; i >= 0; i--)
            {
                MsgContent content = result.Msgs[i];
                if (content == null || string.IsNullOrEmpty(content.Body))
                    continue;
                ChatMessage message = new ChatMessage();
                message.Decode(content.Body);
                // A line sent or pushed here before the history came is in the history too.
                if (!ChatUtils.CheckMessageShouldHide(message) && !messages.Exists(m => m.senderUid == message.senderUid && m.sendTime == message.sendTime && m.chatText == message.chatText))
                    history.Add(message);
            }
            messages.InsertRange(0, history);
            while (messages.Count > MAX_MESSAGE_COUNT)
                messages.RemoveAt(0);
            if (onNewMessage != null && messages.Count > 0)
                onNewMessage(messages[messages.Count - 1]);
        }
    }
}
