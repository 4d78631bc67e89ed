/*
 * Represents one chat message as it travels between the client and the chat server. It holds the
 * sender's identity, the routing channels, the text, and optional localization, translation and
 * trace payloads. Outgoing messages are filled from the local player's records by SetDefaultInfo
 * and serialized by Encode into a two-level Hashtable keyed by the Params constants. Incoming
 * messages are parsed by Decode from the same layout and then passed to the chat manager's state
 * machine. The text property chooses what the UI shows: a localized string first, then a
 * translation, then the raw text, with right-to-left shaping applied where needed.
 */
using UnityEngine;
using System.Collections;
using DB;
using UI;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

#region ChatMessage

namespace Chat
{
    public class ChatMessage
    {
        public ChatMessage()
        {
        }

        // user info
        public long senderChannelId;
        public string senderName = string.Empty;
        public long senderUid;
        public int senderIcon;
        public string senderCustomIconUrl = string.Empty;
        public string senderAllianceTag = string.Empty;
        /// <summary>
        /// -1 marks a sender with no alliance membership; SetDefaultInfo writes -1 when the
        /// player's alliance member list has no entry for them.
        /// </summary>
        public int senderAllianceMemeberLevel = -1;
        /// <summary>
        /// SetDefaultInfo stores 0 here when the sender's VIP is not active, so 0 also stands for
        /// an inactive VIP.
        /// </summary>
        public int senderVipLevel = 0;
        public int senderArtifactID =0;
        /// <summary>
        /// Kept as 1 or 0 rather than a bool; SetDefaultInfo maps the user record's flag into this
        /// form.
        /// </summary>
        public int senderMuteAdmin = 0;

        /// <summary>
        /// Display name with the alliance tag as a prefix: tag "ABC" and name "Bob" give "[ABC]
        /// Bob". Only SetDefaultInfo and Decode set it, so it stays null on a fresh instance.
        /// </summary>
        private string _fullName;
        public string fullName
        {
            get
            {
                return _fullName;
            }
        }

        // message data
        public long receiveChannelId;
        public string language = "english";
        public string chatText = string.Empty;
        public string translateText = string.Empty;
        public string translateType = string.Empty;
        public int sendTime;
        /// <summary>
        /// Created up front so traceData is never null on a new message; its type stays Empty until
        /// a trace is decoded or assigned.
        /// </summary>
        private ChatTraceData _traceData = new ChatTraceData();

        public bool isMod;

        private bool _showTranslated = false;
        /// <summary>
        /// Raised on every assignment to showTranslated, whether or not the value actually changed.
        /// </summary>
        public System.Action onTranslateEnd;

        public bool showTranslated
        {
            get
            {
                return _showTranslated;
            }
            set
            {
                _showTranslated = value;
                if (onTranslateEnd != null)
                    onTranslateEnd();
            }
        }

        /// <summary>
        /// Resolves the string to display. A non-empty localizationKey wins: with no parameters the
        /// key goes through Utils.XLAT, otherwise through ScriptLocalization with localParamDic.
        /// Only when there is no key does showTranslated switch to translateText. Arabic shaping
        /// via ArabicFixer is applied only to non-empty, non-localized text, so localized strings
        /// are left exactly as the localization system returned them.
        /// </summary>
        public string text
        {
            get
            {
                string show = chatText;
                bool from_loc = false;

                if (localizationKey != null && localizationKey != string.Empty)
                {
                    if (localizationParam == null)
                        show = Utils.XLAT(localizationKey);
                    else
                        show = ScriptLocalization.GetWithPara(localizationKey, localParamDic, true);
                    from_loc = true;
                }
                else if (showTranslated)
                {
                    // translateText is used even when empty, so turning showTranslated on before
                    // translateText is filled shows a blank string.
                    show = translateText;
                }
                if (show.Length > 0 && LocalizationManager.IsRight2Left && !from_loc)
                    show = ArabicSupport.ArabicFixer.Fix(show, false, false);
                return show;
            }
        }

        /// <summary>
        /// Per-channel unread counters stored on the message object; their accessors add no logic
        /// of their own.
        /// </summary>
        private int _unreadKingdomMessage = 0;
        private int _unreadAllianceMessage = 0;
        private int _unreadRoomMessage = 0;
        private int _unreadPrivateMessage = 0;
        public int unreadKingdomMessage
        {
            get
            {
                return _unreadKingdomMessage;
            }
            set
            {
                _unreadKingdomMessage = value;
            }
        }
        public int unreadAllianceMessage
        {
            get
            {
                return _unreadAllianceMessage;
            }
            set
            {
                _unreadAllianceMessage = value;
            }
        }
        public int unreadRoomMessage
        {
            get
            {
                return _unreadRoomMessage;
            }
            set
            {
                _unreadRoomMessage = value;
            }
        }
        public int unreadPrivateMessage
        {
            get
            {
                return _unreadPrivateMessage;
            }
            set
            {
                _unreadPrivateMessage = value;
            }
        }
        private string _localizationKey;
        private Hashtable _localizaionnParam;
        private string _functionParam;

        /// <summary>
        /// Wire keys shared by Encode and Decode; changing a value means payloads built with the
        /// old key are no longer read back.
        /// </summary>
        public struct Params
        {
            public const string CHAT_MSG_INFO = "info";
            public const string CHAT_MSG_INFO_RECEIVE_CHANNEL_ID = "r_cid";
            public const string CHAT_MSG_INFO_SENDER_CHANNEL_ID= "s_cid";
            public const string CHAT_MSG_INFO_SENDER_UID = "s_u_uid";
            public const string CHAT_MSG_INFO_SENDER_NAME = "s_u_name";
            public const string CHAT_MSG_INFO_SENDER_ICON = "s_u_icon";
            public const string CHAT_MSG_INFO_CUSTOM_ICON = "s_c_icon";
            public const string CHAT_MSG_INFO_MUTE_ADMIN = "s_m_admin";   // 0 for noraml , 1 for the admin
            public const string CHAT_MSG_INFO_SENDER_ALLIANCE_TAG = "s_a_tag";
            public const string CHAT_MSG_INFO_SENDER_ALLIANCE_R_LEVEL = "s_a_r_level";
            public const string CHAT_MSG_INFO_SENDER_VIP_LEVEL = "s_v_l";
            public const string CHAT_MSG_INFO_SENDER_ARTIFACT_ID = "s_a_id";
            public const string CHAT_MSG_INFO_TIME = "time";
            public const string CHAT_MSG_INFO_LANGUAGE = "language";
            public const string CHAT_MSG_INFO_LOCAL = "loc";
            public const string CHAT_MSG_INFO_LOCAL_PARAM = "loc_params";

            public const string CHAT_MSG_FUNCTION = "func";
            public const string CHAT_MSG_FUNCTION_TRACING = "trace";
            public const string CHAT_MSG_FUNCTION_IS_MOD = "ismod";

            public const string CHAT_MSG_TEXT = "text";
        }
        public string localizationKey
        {
            get
            {
                return _localizationKey;
            }
            set
            {
                _localizationKey = value;
            }
        }
        public Hashtable localizationParam
        {
            get
            {
                return _localizaionnParam;
            }
            set
            {
                _localizaionnParam = value ;
            }
        }
        /// <summary>
        /// Builds a new dictionary on every read, converting keys to strings and passing each
        /// parameter value through Utils.XLAT. This means parameter values that are themselves
        /// localization keys are translated before substitution. Returns null when no parameters
        /// are set.
        /// </summary>
        public Dictionary<string, string> localParamDic
        {
            get
            {
                if (_localizaionnParam == null)
                    return null;

                Dictionary<string, string> _paraDic = new Dictionary<string, string>();
                foreach (var key in _localizaionnParam.Keys)
                {
                    _paraDic.Add(key.ToString(), Utils.XLAT(_localizaionnParam[key].ToString()));
                }
                return _paraDic;
            }
        }

        public string functionParam
        {
            get
            {
                return _functionParam;
            }
            set
            {
                _functionParam = value;
            }
        }

        public ChatTraceData traceData
        {
            get { return _traceData; }
            set { _traceData = value; }
        }

        /// <summary>
        /// Fills the sender fields from the local player's records before a message is sent. If the
        /// player's user record is missing, nothing at all is changed.
        /// </summary>
        public void SetDefaultInfo()
        {
            UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
            if (userData != null)
            {
                senderChannelId = userData.channelId;
                senderUid = userData.uid;
                senderName = userData.userName;
                senderIcon = userData.portrait;
                senderCustomIconUrl = userData.Icon;
                senderVipLevel = PlayerData.inst.hostPlayer.VIPActive ? PlayerData.inst.hostPlayer.VIPLevel : 0;
                senderMuteAdmin = userData.isMuteAdmin ? 1 : 0;
                // Moderator status needs both the moderator role and mod mode switched on.
                isMod = PlayerData.inst.moderatorInfo.IsModerator && PlayerData.inst.moderatorInfo.OpenModMode;
                // The moderator name replaces the user name only for plain messages; a message
                // carrying a trace keeps the real user name. For this check to see the trace,
                // traceData must be set before calling this method.
                if (isMod && traceData.type == ChatTraceData.TraceType.Empty)
                    senderName = PlayerData.inst.moderatorInfo.mod_name;
                // The rank comes from the player's own alliance member list; without an entry for
                // the player the level falls back to -1.
                if (PlayerData.inst.allianceData != null && PlayerData.inst.allianceData.members != null && PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid) != null)
                {
                    senderAllianceMemeberLevel = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid).title;
                }
                else
                {
                    senderAllianceMemeberLevel = -1;
                }
                // The tag is looked up by the user record's alliance id, separately from the
                // member-list check above, and fullName is built from it.
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(userData.allianceId);
                if (allianceData != null)
                {
                    senderAllianceTag = allianceData.allianceAcronym;
                    _fullName = "[" + senderAllianceTag + "] " + senderName;
                }
                else
                {
                    senderAllianceTag = string.Empty;
                    _fullName = senderName;
                }
                DB.HeroData heroData = DBManager.inst.DB_hero.Get(PlayerData.inst.uid);
                // Slot index 2 is the artifact slot read for chat; when that slot is empty,
                // senderArtifactID keeps its previous value.
                ArtifactData artifactData = heroData.GetArtifactBySlotIndex(2);
                if (artifactData != null)
                {
                    senderArtifactID = artifactData.ArtifactId;
                }
                sendTime = NetServerTime.inst.ServerTimestamp;
                language = LocalizationManager.CurrentLanguageCode;
            }
        }

        /// <summary>
        /// Concatenates the portrait id, the custom icon URL and whether the sender is the local
        /// player. For example, portrait 3 with an empty URL on one's own message gives "3True", so
        /// the result changes whenever any of the three parts differs.
        /// </summary>
        public string iconSymbol
        {
            get
            {
                return senderIcon + senderCustomIconUrl + (senderUid == PlayerData.inst.uid);
            }
        }

        /// <summary>
        /// Fills this message from a payload in Encode's layout and returns receiveChannelId so the
        /// caller can route it. The chat state machine is notified even when orgData fails to
        /// parse; in that case the fields keep whatever they already held.
        /// </summary>
        public long Decode(object orgData)
        {
            Hashtable data;
            if (BaseData.CheckAndParseOrgData(orgData, out data))
            {
                Hashtable infos;
                if (BaseData.CheckAndParseOrgData(data[Params.CHAT_MSG_INFO], out infos))
                {
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_RECEIVE_CHANNEL_ID, ref receiveChannelId);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_CHANNEL_ID, ref senderChannelId);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_UID, ref senderUid);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_NAME, ref senderName);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_ICON, ref senderIcon);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_CUSTOM_ICON, ref senderCustomIconUrl);

                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_MUTE_ADMIN, ref senderMuteAdmin);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG, ref senderAllianceTag);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_ALLIANCE_R_LEVEL, ref senderAllianceMemeberLevel);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_VIP_LEVEL, ref senderVipLevel);
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_SENDER_ARTIFACT_ID, ref senderArtifactID);

                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_FUNCTION_IS_MOD, ref isMod);

                    // The localization key, its parameters and the function value are reset before
                    // reading. A payload without them therefore leaves empty or null values rather
                    // than ones from an earlier decode.
                    _localizationKey = string.Empty;
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_LOCAL, ref _localizationKey);
                    _localizaionnParam = null;
                    if (infos.ContainsKey(Params.CHAT_MSG_INFO_LOCAL_PARAM))
                    {
                        // A parameter entry that is not a Hashtable leaves the parameters null.
                        _localizaionnParam = infos[Params.CHAT_MSG_INFO_LOCAL_PARAM] as Hashtable;
                    }

                    _functionParam = string.Empty;
                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_FUNCTION, ref _functionParam);

                    // Without a trace entry, the existing traceData is kept unchanged.
                    if (infos.ContainsKey(Params.CHAT_MSG_FUNCTION_TRACING))
                    {
                        _traceData.Decode(infos[Params.CHAT_MSG_FUNCTION_TRACING]);
                    }

                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_TIME, ref this.sendTime);

                    DatabaseTools.UpdateData(infos, Params.CHAT_MSG_INFO_LANGUAGE, ref this.language);
                    // fullName is rebuilt after the name and tag have been read, so it reflects
                    // this payload.
                    if (!string.IsNullOrEmpty(senderAllianceTag))
                    {
                        _fullName = "[" + senderAllianceTag + "] " + senderName;
                    }
                    else
                    {
                        _fullName = senderName;
                    }
                }
                // The text sits beside the info table rather than inside it, so it is read even
                // when the info table fails to parse.
                if (data[Params.CHAT_MSG_TEXT] != null)
                    chatText = data[Params.CHAT_MSG_TEXT].ToString();
            }
            GameEngine.Instance.ChatManager.Machine.onMessageReceived(this);
            return receiveChannelId;
        }
        /// <summary>
        /// Serializes to the layout Decode reads: an info Hashtable under "info" and the raw text
        /// under "text". The trace entry holds traceData's own list, so later changes to the trace
        /// also appear in a table that has already been built.
        /// </summary>
        public object Encode()
        {
            Hashtable infos = new Hashtable();
            infos[Params.CHAT_MSG_INFO_RECEIVE_CHANNEL_ID] = receiveChannelId;
            infos[Params.CHAT_MSG_INFO_SENDER_CHANNEL_ID] = senderChannelId;
            infos[Params.CHAT_MSG_INFO_SENDER_UID] = senderUid;
            infos[Params.CHAT_MSG_INFO_SENDER_NAME] = senderName;
            infos[Params.CHAT_MSG_INFO_SENDER_ICON] = senderIcon;
            infos[Params.CHAT_MSG_INFO_CUSTOM_ICON] = senderCustomIconUrl;
            infos[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG] = senderAllianceTag;
            infos[Params.CHAT_MSG_INFO_SENDER_VIP_LEVEL] = senderVipLevel;
            infos[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_R_LEVEL] = senderAllianceMemeberLevel;
            infos[Params.CHAT_MSG_INFO_SENDER_ARTIFACT_ID] = senderArtifactID;

            infos[Params.CHAT_MSG_INFO_MUTE_ADMIN] = senderMuteAdmin;
            infos[Params.CHAT_MSG_INFO_TIME] = this.sendTime;
            infos[Params.CHAT_MSG_INFO_LANGUAGE] = this.language;
            infos[Params.CHAT_MSG_INFO_LOCAL] = localizationKey;
            infos[Params.CHAT_MSG_INFO_LOCAL_PARAM] = localizationParam;

            infos[Params.CHAT_MSG_FUNCTION_TRACING] = traceData.Encode();
            infos[Params.CHAT_MSG_FUNCTION_IS_MOD] = isMod;

            Hashtable data = new Hashtable();
            data[Params.CHAT_MSG_INFO] = infos;
            data[Params.CHAT_MSG_TEXT] = chatText;
            return data;
        }

        public void ShowShortInfo()
        {
            string outputText = "<color=#ff00ff> Chat MSG </color>\n";
            outputText += "Text : " + chatText + "\n";
            outputText += "\n";
            outputText += "Recevie Info : \n";
            outputText += "\tChannel ID : " + receiveChannelId + "\n";
            outputText += "\n";
            outputText += "Sender Info : \n";
            outputText += "\tChannel ID : " + senderChannelId + "\n";
        }
        public void ShowInfo()
        {
            string outputText = "<color=#ff00ff> Chat MSG </color>\n";
            outputText += "Text : " + chatText + "\n";
            outputText += "\n";
            outputText += "Recevie Info : \n";
            outputText += "\tChannel ID : " + receiveChannelId + "\n";
            outputText += "\n";
            outputText += "Sender Info : \n";
            outputText += "\tChannel ID : " + senderChannelId + "\n";
            outputText += "\tUID : " + senderUid + "\n";
            outputText += "\tName : " + senderName + "\n";
            outputText += "\tIcon : " + senderIcon + "\n";
            outputText += "\tAllianceTag : " + senderAllianceTag + "\n";
            outputText += "\tVIP : " + senderVipLevel + "\n";
            outputText += "\tLoc Key : " + localizationKey + "\n";
            outputText += "\tFunc : " + functionParam + "\n";
            outputText += "\tTime : " + sendTime + "\n";
            outputText += "\tLanguage :" + language + "\n";
            outputText += "\tTrace : " + traceData.ShowInfo() + "\n";
        }

        /// <summary>
        /// Builds a send payload for the local player without needing an instance. Unlike the
        /// instance Encode, it omits VIP level, alliance rank, artifact, localization and trace
        /// entries, and fixes the language to "english". If the user record is missing, the info
        /// table is empty but the text is still included.
        /// </summary>
        public static object Encode(long receiveChannelID, string text)
        {
            UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
            Hashtable infos = new Hashtable();
            if (userData != null)
            {
                infos[Params.CHAT_MSG_INFO_RECEIVE_CHANNEL_ID] = receiveChannelID;
                infos[Params.CHAT_MSG_INFO_SENDER_CHANNEL_ID] = userData.channelId;
                infos[Params.CHAT_MSG_INFO_SENDER_UID] = userData.uid;
                infos[Params.CHAT_MSG_INFO_MUTE_ADMIN] = userData.isMuteAdmin == true ? 1 : 0;
                infos[Params.CHAT_MSG_INFO_SENDER_NAME] = userData.userName;
                infos[Params.CHAT_MSG_INFO_SENDER_ICON] = userData.portrait;
                infos[Params.CHAT_MSG_INFO_CUSTOM_ICON] = userData.Icon;
                AllianceData allianceData = DBManager.inst.DB_Alliance.Get(userData.allianceId);
                if (allianceData != null)
                {
                    infos[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG] = allianceData.allianceAcronym;
                }
                else
                {
                    infos[Params.CHAT_MSG_INFO_SENDER_ALLIANCE_TAG] = string.Empty;
                }
                infos[Params.CHAT_MSG_INFO_TIME] = NetServerTime.inst.ServerTimestamp;
                infos[Params.CHAT_MSG_INFO_LANGUAGE] = "english";
            }
            Hashtable data = new Hashtable();
            data[Params.CHAT_MSG_INFO] = infos;
            data[Params.CHAT_MSG_TEXT] = text;
            return data;
        }
    }
}
#endregion
