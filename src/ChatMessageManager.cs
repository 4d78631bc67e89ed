/*
 * Builds system chat messages that share game events (rallies, battle, scout and magic reports,
 * forging and enhancing, bookmarks, alliance changes, casino rewards) into alliance, kingdom or
 * room channels, and turns clicks on those messages back into UI actions. Most Send methods fill
 * three things: a localization key, a Hashtable of display parameters, and a string array of trace
 * data. They pass these to SendSystemMessage, which builds the message and posts it through the
 * engine's chat manager. OnChatMessageClick later reads the same trace data by type and routes it
 * to an opener. The index constants tie both sides together, so the order in which a sender writes
 * values must match the indices its opener reads.
 */
using System;
using System.Collections;
using UnityEngine;
using UI;

public class ChatMessageManager
{
    /// <summary>
    /// Slot in a Rally message's trace data where both rally senders store the rally id and
    /// OnRallyDlgOpen reads it back.
    /// </summary>
    public const int START_RALLY_ID = 0;

    /// <summary>
    /// Report senders store {reportId, ownerUid} in that order, so the report id sits at 0 and the
    /// owner uid at 1 for the three report openers.
    /// </summary>
    public const int WAR_REPORT_ID = 0;
    public const int WAR_REPORT_UID = 1;
    /// <summary>
    /// Bookmark trace data holds kingdom, x and y at 0, 1 and 2, the order SendBookmark writes them
    /// and OnBookmarkClick reads them.
    /// </summary>
    public const int BOOKMARK_K = 0;
    public const int BOOKMARK_X = 1;
    public const int BOOKMARK_Y = 2;
    /// <summary>
    /// Forge and enhance senders store {level, id}, so the level is at 0 and the equipment id at 1
    /// for OnForgeDlgOpen.
    /// </summary>
    public const int EQUIPMENT_LEVEL = 0;
    public const int EQUIPMENT_ID = 1;

    /// <summary>
    /// Backing cache for _chatManager, filled on the first read that finds an engine.
    /// </summary>
    private static Chat.ChatManager _chatMng = null;
    /// <summary>
    /// Returns the cached chat manager, fetching it from GameEngine.Instance the first time the
    /// engine exists. While the engine is null it returns null and tries again on the next read;
    /// once set, the reference is kept.
    /// </summary>
    private static Chat.ChatManager _chatManager
    {
        get
        {
            if (_chatMng == null && GameEngine.Instance != null)
            {
                _chatMng = GameEngine.Instance.ChatManager;
            }

            return _chatMng;
        }
    }

    /// <summary>
    /// Builds a system ChatMessage: msg becomes the raw chat text, locKey and locParam the
    /// localized text, and param the trace data the click handlers read. It returns true even when
    /// nothing is posted, so a caller's false result only comes from that caller's own checks
    /// before the call.
    /// </summary>
    private static bool SendSystemMessage(ChatTraceData.TraceType type, long channelId, string msg, string locKey, Hashtable locParam, string[] param, bool isSpeaker = false)
    {
        var chatMessage = new Chat.ChatMessage();
        chatMessage.traceData.type = type;
        chatMessage.SetDefaultInfo();
        chatMessage.chatText = msg;
        chatMessage.localizationKey = locKey;
        chatMessage.localizationParam = locParam;
        chatMessage.traceData.isSpeaker = isSpeaker;
        chatMessage.traceData.InsertData(param);
        // A channel id of 0 counts as no channel: the message is built but never posted, and the
        // method still reports true.
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            channelId != 0)
        {
            GameEngine.Instance.ChatManager.SendGroupMessage(channelId, chatMessage, true, true);
        }
        return true;
    }

    /// <summary>
    /// Routes a click on a system message by its trace type and returns the opener's result. Types
    /// with no case here return false and do nothing, for example Trade, Knight_Start,
    /// JoinAlliance, AcceptJoinAlliance, Chat_Member and AllianceAdimMessage.
    /// </summary>
    public static bool OnChatMessageClick(ChatTraceData data)
    {
        switch (data.type)
        {
            // All four battle report types share one opener, which fetches shared mail with kind
            // 0.
            case ChatTraceData.TraceType.WarReport_Attack:
            case ChatTraceData.TraceType.WarReport_BeAttack:
            case ChatTraceData.TraceType.WarReport_Rally:
            case ChatTraceData.TraceType.WarReport_BeRally:
                {
                    return OnWarReportOpen(data);
                }
            case ChatTraceData.TraceType.WarReport_Scout:
                {
                    return OnScoutReportOpen(data);
                }
            case ChatTraceData.TraceType.Rally:
                {
                    return OnRallyDlgOpen(data);
                }
            case ChatTraceData.TraceType.CasinoCard:
                {
                    return OnCasinoCardHistoryPopupOpen(data);
                }
            // Plain and DK variants of forge and enhance open the same equipment popup, because
            // all four store trace data as {level, id}.
            case ChatTraceData.TraceType.Forge:
            case ChatTraceData.TraceType.EquimentEnhance:
            case ChatTraceData.TraceType.ForgeDK:
            case ChatTraceData.TraceType.EquimentEnhanceDK:
                {
                    return OnForgeDlgOpen(data);
                }
            case ChatTraceData.TraceType.Bookmark:
                {
                    return OnBookmarkClick(data);
                }
            case ChatTraceData.TraceType.MagicReport_Attack:
            case ChatTraceData.TraceType.MagicReport_BeAttack:
                {
                    return OnMagicReportOpen(data);
                }
        }
        return false;
    }

    /// <summary>
    /// 发送集结开始消息
    /// </summary>
    public static bool SendStartRallyMessage(long rallyId, Coordinate target)
    {
        // Posts only when the engine, its chat manager and the alliance channel all exist;
        // otherwise returns false without sending.
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            // The coordinate becomes "x,y" text for the localized string, e.g. target (120, 45)
            // gives "120,45"; the kingdom K is not included.
            param["x,y"] = string.Format("{0},{1}", target.X, target.Y);
            var strArray = new string[] { rallyId.ToString() };
            // The chat text is the rally id as decimal text, which ToLower leaves unchanged, and
            // the same id goes into trace slot START_RALLY_ID.
            return SendSystemMessage(ChatTraceData.TraceType.Rally, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower(), "chat_alliance_rally_started_description", param, strArray);
        }
        return false;
    }

    public static bool SendStartGveRallyMessage(long rallyId, string replace, Coordinate target)
    {
        // The rally and boss lookups run before the engine check, so they happen even when the
        // method then returns false.
        var rallyData = DB.DBManager.inst.DB_Rally.Get(rallyId);
        var bossData  = DB.DBManager.inst.DB_WorldBossDB.Get(rallyData.bossId);
        
        var chat = "chat_alliance_gve_rally_started_description";
        
        // A found world boss record for the rally's bossId switches to the world boss key;
        // otherwise the generic key is used.
        if (bossData != null)
            chat = "chat_alliance_gve_rally_world_boss_started_description";
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            // The caller's replace string fills placeholder "0"; the target coordinate is not used
            // in this message.
            param["0"] = replace;
            var strArray = new string[] { rallyId.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.Rally, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower(), chat, param, strArray);
        }
        return false;
    }

    //发送请求资源
    public static bool SendTradeMessage(string res)
    {
        // res serves as both the raw chat text and the "res" parameter. Trace data is null, and
        // OnChatMessageClick has no Trade case, so clicking this message does nothing.
        if (GameEngine.Instance != null &&
           GameEngine.Instance.ChatManager != null &&
           GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["res"] = res;
            return SendSystemMessage(ChatTraceData.TraceType.Trade, GameEngine.Instance.ChatManager.allianceChannelId, res, "chat_alliance_resource_request_description", param, null);
        }
        return false;
    }

    //骑士团开始
    public static bool SendKnightStart(int startTime)
    {
        if (GameEngine.Instance != null &&
           GameEngine.Instance.ChatManager != null &&
           GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            // startTime is stored as an int under placeholder "0"; the chat text is empty and the
            // trace array has two null slots.
            param.Add("0", startTime);
            string[] strArray = new string[2];
            return SendSystemMessage(ChatTraceData.TraceType.Knight_Start, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_fallen_knight_event_started_description", param, strArray);
        }
        return false;
    }

    //分享
    public static bool SendCasinoCardView(int shareTime, long uid, long shareId, bool isKingdomChannel = false)
    {
        // With isKingdomChannel true the alliance-channel check is skipped and the message goes to
        // kingdomChannelId. Otherwise all three alliance guards must pass and the alliance channel
        // is used.
        if ((GameEngine.Instance != null &&
           GameEngine.Instance.ChatManager != null &&
           GameEngine.Instance.ChatManager.allianceChannel != null) || isKingdomChannel)
        {
            var param = new Hashtable();
            param.Add("0", shareTime);
            // uid and shareId go to slots 0 and 1, the indices OnCasinoCardHistoryPopupOpen reads
            // as uid and chest id; the chat text is the uid.
            string[] strArray = new string[2] { uid.ToString(), shareId.ToString() };
            long channelId;
            if (isKingdomChannel)
            {
                channelId = GameEngine.Instance.ChatManager.kingdomChannelId;
            }
            else
            {
                channelId = GameEngine.Instance.ChatManager.allianceChannelId;
            }
            // The success toast appears before the send. Because SendSystemMessage returns true in
            // every case, reaching this point always yields true.
            ToastManager.Instance.AddBasicToast("toast_tavern_rewards_share_success");
            return SendSystemMessage(ChatTraceData.TraceType.CasinoCard, channelId, strArray[0].ToLower(), "chat_tavern_wheel_reward_description", param, strArray);
        }
        return false;
    }

    /// <summary>
    /// Shares an attack report into the alliance channel; click opens it through OnWarReportOpen.
    /// </summary>
    public static bool SendWarReport_Attack(long warReportId, long warReportOwnerUid, string targetName, bool isWin)
    {
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["target_name"] = targetName;
            // result carries a localization key rather than text, chosen by isWin.
            param["result"] = isWin ? "result_won" : "result_lost";
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            // The chat text joins report id and owner uid with a colon, e.g. report 9001 owned by
            // uid 42 gives "9001:42".
            return SendSystemMessage(ChatTraceData.TraceType.WarReport_Attack, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_alliance_battle_report_attack_description", param, strArray);
        }
        return false;
    }

    /// <summary>
    /// Same layout as SendWarReport_Attack, with the BeAttack trace type and the defense key.
    /// </summary>
    public static bool SendWarReport_BeAttack(long warReportId, long warReportOwnerUid, string targetName, bool isWin)
    {
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["target_name"] = targetName;
            param["result"] = isWin ? "result_won" : "result_lost";
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.WarReport_BeAttack, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_alliance_battle_report_defense_description", param, strArray);
        }
        return false;
    }

    /// <summary>
    /// Same layout as SendWarReport_Attack, with the Rally trace type and the rally attack key.
    /// </summary>
    public static bool SendWarReport_Rally(long warReportId, long warReportOwnerUid, string targetName, bool isWin)
    {
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["target_name"] = targetName;
            param["result"] = isWin ? "result_won" : "result_lost";
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.WarReport_Rally, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_alliance_battle_report_rally_attack_description", param, strArray);
        }
        return false;
    }

    /// <summary>
    /// Same layout as SendWarReport_Attack, with the BeRally trace type and the rally defense key.
    /// </summary>
    public static bool SendWarReport_BeRally(long warReportId, long warReportOwnerUid, string targetName, bool isWin)
    {
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["target_name"] = targetName;
            param["result"] = isWin ? "result_won" : "result_lost";
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.WarReport_BeRally, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_alliance_battle_report_rally_defense_description", param, strArray);
        }
        return false;
    }
    //巫师塔战报
    public static bool SendMagicReport_Attack(long warReportId, long warReportOwnerUid, string magicNameLocalKey) {
        // magic_name carries a localization key for the spell name, not display text, and there is
        // no result parameter; clicks open shared mail with kind 2.
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["magic_name"] = magicNameLocalKey;
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.MagicReport_Attack, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_share_magic_report_attack_description", param, strArray);
        }
        return false;
    }

    public static bool SendMagicReport_BeAttack(long warReportId, long warReportOwnerUid, string magicNameLocalKey) {
        // Same as SendMagicReport_Attack, with the BeAttack trace type and the defense key.
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["magic_name"] = magicNameLocalKey;
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.MagicReport_BeAttack, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_share_magic_report_defense_description", param, strArray);
        }
        return false;
    }
    public static bool SendWarReport_Scout(long warReportId, long warReportOwnerUid, string targetName)
    {
        // Scout reports carry only target_name; clicking opens shared mail with kind 1 through
        // OnScoutReportOpen.
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["target_name"] = targetName;
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.WarReport_Scout, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_alliance_battle_report_scout_description", param, strArray);
        }
        return false;
    }
    /// <summary>
    /// 龙祭坛战报分享
    /// </summary>
    public static bool SendDragonAltarAttackReport(long warReportId, long warReportOwnerUid, string targetName) {
        // Reuses the MagicReport_Attack trace type, the magic attack key and the "magic_name"
        // placeholder, here filled with the target name. A click therefore goes through
        // OnMagicReportOpen.
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["magic_name"] = targetName;
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.MagicReport_Attack, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_share_magic_report_attack_description", param, strArray);
        }
        return false;
    }

    /// <summary>
    /// 龙祭坛战报分享
    /// </summary>
    public static bool SendDragonAltarBeAttackReport(long warReportId, long warReportOwnerUid, string targetName) {
        // Reuses the MagicReport_BeAttack trace type and the magic defense key, with the target
        // name in "magic_name".
        if (GameEngine.Instance != null &&
            GameEngine.Instance.ChatManager != null &&
            GameEngine.Instance.ChatManager.allianceChannel != null)
        {
            var param = new Hashtable();
            param["magic_name"] = targetName;
            var strArray = new string[] { warReportId.ToString(), warReportOwnerUid.ToString() };
            return SendSystemMessage(ChatTraceData.TraceType.MagicReport_BeAttack, GameEngine.Instance.ChatManager.allianceChannelId, strArray[0].ToLower() + ":" + strArray[1].ToString(), "chat_share_magic_report_defense_description", param, strArray);
        }
        return false;
    }

    /// <summary>
    /// Posts one of four alliance admin notices to the alliance channel, read straight from
    /// GameEngine.Instance with no engine check. Promote and demote fill name, from and to; kick
    /// and leadership transfer fill only name. Any other value returns false without sending. Trace
    /// data is null, so clicks do nothing.
    /// </summary>
    public static bool SendAllianceMessage(AllianceMessageType messageType, string name, string from, string to)
    {
        var param = new Hashtable();
        switch (messageType)
        {
            case AllianceMessageType.promote:
                {
                    param.Clear();
                    param["name"] = name;
                    param["from"] = from;
                    param["to"] = to;
                    return SendSystemMessage(ChatTraceData.TraceType.AllianceAdimMessage, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_member_promoted_description", param, null);
                }
            case AllianceMessageType.demote:
                {
                    param.Clear();
                    param["name"] = name;
                    param["from"] = from;
                    param["to"] = to;
                    return SendSystemMessage(ChatTraceData.TraceType.AllianceAdimMessage, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_member_demoted_description", param, null);
                }
            case AllianceMessageType.kick:
                {
                    param.Clear();
                    param["name"] = name;
                    return SendSystemMessage(ChatTraceData.TraceType.AllianceAdimMessage, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_member_kicked_description", param, null);
                }
            case AllianceMessageType.transferLeadership:
                {
                    param.Clear();
                    param["name"] = name;
                    return SendSystemMessage(ChatTraceData.TraceType.AllianceAdimMessage, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_leadership_transfer_description", param, null);
                }
        }
        return false;
    }

    public static bool SendUsurpAllianceMessage()
    {
        // Uses the JoinAlliance trace type with the usurp key and no parameters.
        return SendSystemMessage(ChatTraceData.TraceType.JoinAlliance, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_leadership_usurp_description", null, null);
    }

    public static bool SendSpeakerMessage(string text)
    {
        // Broadcasts to the kingdom channel: text is the raw chat text, there is no localization
        // key, and the isSpeaker flag is set.
        return SendSystemMessage(ChatTraceData.TraceType.Empty, GameEngine.Instance.ChatManager.kingdomChannelId, text, string.Empty, null, null, true);
    }

    public static bool SendJoinAllianceMessage()
    {
        var param = new Hashtable();
        // Posts the greeting key with no parameters and no trace data.
        return SendSystemMessage(ChatTraceData.TraceType.JoinAlliance, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_new_member_greeting", null, null);
    }

    public static bool SendAcceptAllianceInviteMessage(string newMemberName)
    {
        var param = new Hashtable();
        // The new member's name fills placeholder "0" of the welcome key.
        param["0"] = newMemberName;
        return SendSystemMessage(ChatTraceData.TraceType.AcceptJoinAlliance, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_alliance_new_member_welcome", param, null);
    }

    public static bool SendBookmark(Coordinate coordinate)
    {
        var param = new Hashtable();
        // The "x,y" text is only for display; the full K, X, Y triple goes into trace data for
        // OnBookmarkClick.
        param["x,y"] = string.Format("{0},{1}", coordinate.X, coordinate.Y);
        var strArray = new string[] { coordinate.K.ToString(), coordinate.X.ToString(), coordinate.Y.ToString() };
        return SendSystemMessage(ChatTraceData.TraceType.Bookmark, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, "chat_share_coordinates_description", param, strArray);
    }

    public static bool SendForgeSuccessMessage(string itemId, int quality, int id, int level)
    {
        // The key is suffixed with the quality number, e.g. quality 3 gives
        // "chat_alliance_forge_equipment_description_3"; itemId fills placeholder "0".
        string chat = "chat_alliance_forge_equipment_description_" + quality;
        var param = new Hashtable();
        param["0"] = itemId;
        var strArray = new string[] { level.ToString(), id.ToString() };
        return SendSystemMessage(ChatTraceData.TraceType.Forge, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, chat, param, strArray);
    }
	
    public static bool SendForgeDKSuccessMessage(string itemId, int quality, int id, int level)
    {
        // Identical to SendForgeSuccessMessage except for the ForgeDK trace type.
        string chat = "chat_alliance_forge_equipment_description_" + quality;
        var param = new Hashtable();
        param["0"] = itemId;
        var strArray = new string[] { level.ToString(), id.ToString() };
        return SendSystemMessage(ChatTraceData.TraceType.ForgeDK, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, chat, param, strArray);
    }

    public static bool SendEquiomentEnhance(string item, int quality, string toLevel, int id, int level)
    {
        // The key is suffixed with quality; item fills "0" and toLevel fills "1", while the
        // numeric level and id go to trace data.
        string chat = "chat_share_enhance_description_" + quality;
        var param = new Hashtable();
        param["0"] = item;
        param["1"] = toLevel;
        var strArray = new string[] { level.ToString(), id.ToString() };
        return SendSystemMessage(ChatTraceData.TraceType.EquimentEnhance, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, chat, param, strArray);
    }
	
    public static bool SendEquiomentEnhanceDK(string item, int quality, string toLevel, int id, int level)
    {
        // Identical to SendEquiomentEnhance except for the EquimentEnhanceDK trace type.
        string chat = "chat_share_enhance_description_" + quality;
        var param = new Hashtable();
        param["0"] = item;
        param["1"] = toLevel;
        var strArray = new string[] { level.ToString(), id.ToString() };
        return SendSystemMessage(ChatTraceData.TraceType.EquimentEnhanceDK, GameEngine.Instance.ChatManager.allianceChannelId, string.Empty, chat, param, strArray);
    }

    public static bool SendChatMemberMessage(string userName, string locKey, long channelID)
    {
        // The caller chooses the localization key and channel; a channel id of 0 posts nothing but
        // still returns true.
        var param = new Hashtable();
        param["0"] = userName;
        return SendSystemMessage(ChatTraceData.TraceType.Chat_Member, channelID, string.Empty, locKey, param, null);
    }

    public static bool SendChatMemberWelcomMessage(string userName, string roomName, string locKey, long channelID)
    {
        // userName fills "0" and roomName fills "1" of the caller's key.
        var param = new Hashtable();
        param["0"] = userName;
        param["1"] = roomName;
        return SendSystemMessage(ChatTraceData.TraceType.Chat_Member, channelID, string.Empty, locKey, param, null);
    }

    public static bool SendChatMemberWelcomMessage1(string userName, string roomName, string locKey, long channelID, string optionUserName, int optionIcon, long senderUid)
    {
        // Builds the message directly instead of through SendSystemMessage. Sender name, icon and
        // uid come from the option arguments, and sendTime from the server timestamp.
        // SetDefaultInfo and InsertData are not called, so no chat text or trace data is set.
        var chatMessage     = new Chat.ChatMessage();
        chatMessage.senderName = optionUserName;
        chatMessage.senderIcon = optionIcon;
        chatMessage.senderUid = senderUid;

        var param  = new Hashtable();
        param["0"] = userName;
        param["1"] = roomName;
        chatMessage.localizationKey                  = locKey;
        chatMessage.localizationParam                = param;
        chatMessage.traceData.type                   = ChatTraceData.TraceType.Chat_Member;
        chatMessage.traceData.isSpeaker              = false;
        chatMessage.sendTime = NetServerTime.inst.ServerTimestamp;
        // Posts only with an engine, a chat manager and a non-zero channel, and reports true
        // either way.
        if (GameEngine.Instance != null && GameEngine.Instance.ChatManager != null && channelID != 0)
        {
            GameEngine.Instance.ChatManager.SendGroupMessage(channelID, chatMessage, true, true);
        }

        return true;
    }

    public static bool OnWarReportOpen(ChatTraceData data)
    {
        // Reads the owner uid from slot 1 and the report id from slot 0, round-tripping each
        // GetLong value through text back to long. The three report openers differ only in the
        // last argument: 0 here, 1 for scout, 2 for magic.
        PlayerData.inst.mail.GetSharedMail(long.Parse(data.GetLong(ChatMessageManager.WAR_REPORT_UID).ToString()), long.Parse(data.GetLong(ChatMessageManager.WAR_REPORT_ID).ToString()), 0);
        return true;
    }

    public static bool OnScoutReportOpen(ChatTraceData data)
    {
        PlayerData.inst.mail.GetSharedMail(long.Parse(data.GetLong(ChatMessageManager.WAR_REPORT_UID).ToString()), long.Parse(data.GetLong(ChatMessageManager.WAR_REPORT_ID).ToString()), 1);
        return true;
    }

    public static bool OnMagicReportOpen(ChatTraceData data)
    {
        PlayerData.inst.mail.GetSharedMail(long.Parse(data.GetLong(ChatMessageManager.WAR_REPORT_UID).ToString()), long.Parse(data.GetLong(ChatMessageManager.WAR_REPORT_ID).ToString()), 2);
        return true;
    }

    public static bool OnRallyDlgOpen(ChatTraceData data)
    {
        long data_id = -1L;
        // If parsing fails, TryParse sets data_id to 0, overwriting the -1 default, and the lookup
        // below then uses 0.
        Int64.TryParse(data.GetLong(ChatMessageManager.START_RALLY_ID).ToString(), out data_id);

        if (DB.DBManager.inst.DB_Rally.Get(data_id) != null)
        {
            var rally = DB.DBManager.inst.DB_Rally.Get(data_id);
            var centerTile = rally.location;

            // A rally whose location lies in a different kingdom from the player's current world
            // shows a toast and returns false instead of opening the dialog.
            if (centerTile.K != PlayerData.inst.userData.current_world_id)
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_rally_in_other_kingdom"), null, 4f, false);
                return false;
            }

            UIManager.inst.OpenDlg("Alliance/AllianceRallyDetialDlg", new AllianceRallyDetailPopUp.Parameter() { data_id = data_id }, true, true, true);
        }
        else
        {
            // No rally record for the id means the rally is unavailable: toast and false.
            UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_rally_unavailable"), null, 4f, false);
            return false;
        }


        return true;
    }

    public static bool OnCasinoCardHistoryPopupOpen(ChatTraceData traceData)
    {
        // Slot 0 holds the sharer's uid and slot 1 the share id, as SendCasinoCardView stored
        // them; a uid of -1 skips the request.
        long uid = long.Parse(traceData.GetLong(0).ToString());
        long chestId = long.Parse(traceData.GetLong(1).ToString());
        if (uid != -1)
        {
            Hashtable postData = new Hashtable();
            postData.Add("shareid", chestId);
            // The request is asynchronous: the popup opens later inside this callback, and a
            // failed reply or one without chest_id shows nothing.
            MessageHub.inst.GetPortByAction("casino:getChest").SendRequest(postData, (bool ret, object _orgData) => {
                if (ret)
                {
                    Hashtable data = _orgData as Hashtable;
                    int newChestID = -1;
                    ArrayList newOpened = new ArrayList();
                    if (data != null && data["chest_id"] != null)
                    {
                        DB.DatabaseTools.UpdateData(data, "chest_id", ref newChestID);
                        DB.DatabaseTools.CheckAndParseOrgData(data["opened"], out newOpened);
                        // newChestID starts at -1, so a reply that leaves or sets it to -1 is
                        // treated as an expired share.
                        if (newChestID == -1)
                        {
                            UIManager.inst.toast.Show(Utils.XLAT("toast_chat_share_expired"), null, 4f, false);
                            return;
                        }
                        else
                        {
                            // The popup gets the chest id from the server reply rather than the
                            // share id from the message, plus the reply's opened cells.
                            UIManager.inst.OpenPopup("Casino/CardHistoryPopup", new CasinoCardHistoryPopup.Parameter
                            {
                                uid = uid,
                                chestId = newChestID,
                                openedCellList = newOpened,
                                isFromShare = true,
                            });
                            return;
                        }
                    }
                }
            }, true);
            // Returns true as soon as the request is sent, before any reply arrives.
            return true;
        }
        return false;
    }

    public static bool OnForgeDlgOpen(ChatTraceData data)
    {
        var param          = new EquipmentInfoPopup.Parameter();
        param.enhanceLevel = data.GetInt(ChatMessageManager.EQUIPMENT_LEVEL);
        param.equipmenID  = data.GetInt(ChatMessageManager.EQUIPMENT_ID);
        // An equipment id of 0, as GetInt yields for the empty trace data of other message types,
        // returns false without opening anything.
        if (param.equipmenID != 0)
        {
            UIManager.inst.OpenPopup("Equipment/EquipmentInfoPopup", param);
            return true;
        }
        return false;
    }

    public static bool OnBookmarkClick(ChatTraceData data)
    {
        var tile = new LPTile();
        tile.k = data.GetInt(ChatMessageManager.BOOKMARK_K);
        tile.x = data.GetInt(ChatMessageManager.BOOKMARK_X);
        tile.y = data.GetInt(ChatMessageManager.BOOKMARK_Y);
        // Moves to the shared tile first, then closes the current dialog so the map is visible.
        LinkerHub.Instance.LHGotoTile(tile);
        UIManager.inst.CloseDlg(null);
        return true;
    }


    /// <summary>
    /// The four admin notices SendAllianceMessage knows; each picks its own localization key and
    /// parameter set.
    /// </summary>
    public enum AllianceMessageType
    {
        promote,
        demote,
        kick,
        transferLeadership
    }

}
