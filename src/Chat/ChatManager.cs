using System;
using System.Collections.Generic;
using DB;
using Rtm.Connection;

namespace Chat
{
    /// <summary>
    /// Keeps the player's chat channels (the realm's and the alliance's, taken from the player's
    /// own row; one per chat room the player sits in; one per talk with a player), sends lines
    /// through the push connection and puts the lines pushed to the player into their channels.
    /// Connects once the game has started.
    /// </summary>
    public class ChatManager
    {
        /// <summary>
        /// Push groups of the realms and the alliances: the base plus the realm's or alliance's id.
        /// </summary>
        public const long KINGDOM_CHANNEL_BASE = 1000000000L;
        public const long ALLIANCE_CHANNEL_BASE = 2000000000L;

        /// <summary>
        /// Runs on each line received (machine translation for the players who test it).
        /// </summary>
        public NLPMachine Machine { get; private set; }

        /// <summary>
        /// Raised for each line that reaches a channel, sent or received.
        /// </summary>
        public Action<ChatMessage> onMessageReceived;
        /// <summary>
        /// Raised when the player's chat rooms change.
        /// </summary>
        public Action onRoomChanged;

        private readonly Dictionary<long, ChatChannel> _channels = new Dictionary<long, ChatChannel>();
        private ChatChannel _kingdomChannel;
        private ChatChannel _allianceChannel;
        private bool _connectAsked;

        public ChatManager()
        {
            Machine = new NLPMachine();
            PushManager.inst.onChatMessage += OnPushMessage;
            PushManager.inst.ConnectCallback += OnConnected;
            GameEngine.Instance.OnGameModeStarted += OnGameModeStarted;
            DBManager.inst.DB_room.onDataChanged += OnRoomChanged;
            DBManager.inst.DB_room.onMemberChanged += OnRoomMemberChanged;
            DBManager.inst.DB_room.onMemberRemoved += OnRoomChanged;
            DBManager.inst.DB_room.onDataRemove += OnRoomRemove;
        }

        public ChatChannel kingdomChannel
        {
            get
            {
                SyncChannels();
                return _kingdomChannel;
            }
        }

        public ChatChannel allianceChannel
        {
            get
            {
                SyncChannels();
                return _allianceChannel;
            }
        }

        public long kingdomChannelId
        {
            get
            {
                ChatChannel channel = kingdomChannel;
                return channel != null ? channel.channelId : 0;
            }
        }

        public long allianceChannelId
        {
            get
            {
                ChatChannel channel = allianceChannel;
                return channel != null ? channel.channelId : 0;
            }
        }

        /// <summary>
        /// The channel of that id; with a player's uid, the talk with that player (made on first
        /// use). Null for a group the player is not in.
        /// </summary>
        public ChatChannel GetChatChannel(long channelId, long uid)
        {
            SyncChannels();
            ChatChannel channel;
            if (_channels.TryGetValue(channelId, out channel))
                return channel;
            if (uid == 0 || channelId == 0)
                return null;
            UserData user = DBManager.inst.DB_User.Get(uid);
            channel = new ChatChannel(channelId, uid, user != null ? user.userName : string.Empty);
            _channels.Add(channelId, channel);
            return channel;
        }

        /// <summary>
        /// Sends a line to a channel: addLocal shows it in the channel here (the push connection
        /// does not hand a line back to its sender), send hands it to the others.
        /// </summary>
        public void SendGroupMessage(long channelId, ChatMessage message, bool addLocal, bool send)
        {
            if (message == null || channelId == 0)
                return;
            message.receiveChannelId = channelId;
            ChatChannel channel = GetChatChannel(channelId, 0);
            if (addLocal && channel != null)
                AddToChannel(channel, message);
            if (send)
            {
                if (channel != null && channel.isPrivate)
                    PushManager.inst.Send(channelId, message.Encode(), null);
                else
                    PushManager.inst.SendGroup(channelId, message.Encode(), null);
            }
        }

        /// <summary>
        /// Connects the push connection again as the player's channel.
        /// </summary>
        public void ReConnect()
        {
            UserData user = PlayerData.inst != null ? PlayerData.inst.userData : null;
            if (user == null)
                return;
            SyncChannels();
            _connectAsked = true;
            PushManager.inst.Connect(user.channelId, new List<long>(_channels.Keys));
        }

        public void Dispose()
        {
            PushManager.inst.onChatMessage -= OnPushMessage;
            PushManager.inst.ConnectCallback -= OnConnected;
            if (GameEngine.Instance != null)
                GameEngine.Instance.OnGameModeStarted -= OnGameModeStarted;
            if (DBManager.inst != null)
            {
                DBManager.inst.DB_room.onDataChanged -= OnRoomChanged;
                DBManager.inst.DB_room.onMemberChanged -= OnRoomMemberChanged;
                DBManager.inst.DB_room.onMemberRemoved -= OnRoomChanged;
                DBManager.inst.DB_room.onDataRemove -= OnRoomRemove;
            }
            _channels.Clear();
            _kingdomChannel = null;
            _allianceChannel = null;
            onMessageReceived = null;
            onRoomChanged = null;
        }

        private void OnGameModeStarted(bool clear)
        {
            if (!_connectAsked)
                ReConnect();
        }

        /// <summary>
        /// Once connected, the realm's and the alliance's lines said before come in (the mini chat
        /// shows them).
        /// </summary>
        private void OnConnected(bool connected)
        {
            if (!connected)
                return;
            if (kingdomChannel != null)
                kingdomChannel.LoadGroupMessage();
            if (allianceChannel != null)
                allianceChannel.LoadGroupMessage();
        }

        /// <summary>
        /// Follows the player's realm, alliance and chat rooms.
        /// </summary>
        private void SyncChannels()
        {
            UserData user = PlayerData.inst != null ? PlayerData.inst.userData : null;
            if (user == null)
                return;

            long kingdomId = KINGDOM_CHANNEL_BASE + user.current_world_id;
            if (_kingdomChannel == null || _kingdomChannel.channelId != kingdomId)
            {
                if (_kingdomChannel != null)
                    _channels.Remove(_kingdomChannel.channelId);
                _kingdomChannel = GetOrAddGroup(kingdomId, "K" + user.current_world_id);
            }

            long allianceId = user.allianceId > 0 ? ALLIANCE_CHANNEL_BASE + user.allianceId : 0;
            if (_allianceChannel != null && _allianceChannel.channelId != allianceId)
            {
                _channels.Remove(_allianceChannel.channelId);
                _allianceChannel = null;
            }
            if (_allianceChannel == null && allianceId != 0)
            {
                AllianceData alliance = DBManager.inst.DB_Alliance.Get(user.allianceId);
                _allianceChannel = GetOrAddGroup(allianceId, alliance != null ? alliance.allianceName : string.Empty);
            }

            foreach (ChatRoomData room in DBManager.inst.DB_room._datas.Values)
            {
                ChatRoomMember self;
                if (room.channelId == 0 || !room.members.TryGetValue(user.uid, out self) || !self.IsNormalMember())
                    continue;
                ChatChannel channel = GetOrAddGroup(room.channelId, room.roomName);
                channel.channelName = room.roomName;
            }
        }

        private ChatChannel GetOrAddGroup(long channelId, string channelName)
        {
            ChatChannel channel;
            if (!_channels.TryGetValue(channelId, out channel))
            {
                channel = new ChatChannel(channelId, 0, channelName);
                _channels.Add(channelId, channel);
            }
            return channel;
        }

        private void AddToChannel(ChatChannel channel, ChatMessage message)
        {
            if (channel.AddMessage(message) && onMessageReceived != null)
                onMessageReceived(message);
        }

        private void OnPushMessage(MsgContent content)
        {
            if (content == null || string.IsNullOrEmpty(content.Body))
                return;
            ChatMessage message = new ChatMessage();
            long receiveChannelId = message.Decode(content.Body);
            // A line sent to the player alone belongs to the talk with its sender.
            ChatChannel channel = content.Msg_type == 1
                ? GetChatChannel(content.From_xid, message.senderUid)
                : GetChatChannel(receiveChannelId != 0 ? receiveChannelId : content.To_xid, 0);
            if (channel != null)
                AddToChannel(channel, message);
        }

        private void OnRoomChanged(long roomId)
        {
            SyncChannels();
            if (onRoomChanged != null)
                onRoomChanged();
        }

        private void OnRoomMemberChanged(long roomId, long uid)
        {
            OnRoomChanged(roomId);
        }

        /// <summary>
        /// The room's channel goes with the room.
        /// </summary>
        private void OnRoomRemove(long roomId)
        {
            ChatRoomData room = DBManager.inst.DB_room.Get(roomId);
            if (room != null && room.channelId != 0)
                _channels.Remove(room.channelId);
            if (onRoomChanged != null)
                onRoomChanged();
        }
    }
}
