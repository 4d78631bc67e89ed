using System;
using System.Collections;

/// <summary>
/// The player's alliance actions (create, join, apply, invite, leave, ranks, help, settings), sent
/// as the server's Alliance requests, and the alliance pushes the server sends, handed on as
/// events. Changed data comes back in the replies' "data" and reaches DBManager's tables; the
/// events tell the UI what happened.
/// </summary>
public class AllianceManager
{
    /// <summary>
    /// The ranks (member titles) that get the leaders' rights.
    /// </summary>
    public enum Title
    {
        R4 = DB.AllianceMemberData.TITLE_DUKE,
        R5 = DB.AllianceMemberData.TITLE_HIGH_LORD,
    }

    /// <summary>
    /// How alliances are suggested to a player without one (AllianceActiveRecommendation).
    /// </summary>
    public enum RecommendationType
    {
        AllianceBased,
    }

    private static AllianceManager _instance;

    public static AllianceManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AllianceManager();
            return _instance;
        }
    }

    public RecommendationType ActiveRecommendationType = RecommendationType.AllianceBased;

    /// <summary>
    /// The player joined an alliance (created it, joined it, was accepted or took an invitation).
    /// </summary>
    public event Action onJoin;

    /// <summary>
    /// The player is no longer in an alliance (left, was kicked, or the alliance was disbanded).
    /// </summary>
    public event Action onLeave;

    public event Action onHelpChanged;

    public event Action onInviteChanged;

    public event Action<object> onPushJoin;
    public event Action<object> onPushLeave;
    public event Action<object> onPushDisban;
    public event Action<object> onPushModify;
    public event Action<object> onPushSetRank;
    public event Action<object> onPushTransferHighlord;
    public event Action<object> onPushLevelUpgrade;
    public event Action<object> onPushAcceptApply;
    public event Action<object> onPushDenyApplication;
    public event Action<object> onPushHelpRequest;
    public event Action<object> onPushHelpResponse;
    public event Action<object> onPushHelpComplete;
    public event Action<object> onPushEmpowerTempHighlord;
    public event Action<object> onPushRevokeTempHighlord;
    public event Action<object> onPushTempHighlordTimeup;

    /// <summary>
    /// The join entrance of the HUD is for players without an alliance.
    /// </summary>
    public bool CanShowAllianceJoinEntrance
    {
        get { return PlayerData.inst.allianceId == 0; }
    }

    /// <summary>
    /// Listens to the alliance pushes (GameEngine, with the other managers).
    /// </summary>
    public void Initialize()
    {
        AddPush(PortType.PUSH_ALLIANCE_JOIN, OnPushJoin);
        AddPush(PortType.PUSH_ALLIANCE_LEAVE, OnPushLeave);
        AddPush(PortType.PUSH_ALLIANCE_DISBAND, OnPushDisband);
        AddPush(PortType.PUSH_ALLIANCE_MODIFY, data => Raise(onPushModify, data));
        AddPush(PortType.PUSH_ALLIANCE_SET_RANK, data => Raise(onPushSetRank, data));
        AddPush(PortType.PUSH_ALLIANCE_TRANSFER_HIGHLORD, data => Raise(onPushTransferHighlord, data));
        AddPush(PortType.PUSH_ALLIANCE_LEVEL_UPGRADE, data => Raise(onPushLevelUpgrade, data));
        AddPush(PortType.PUSH_ALLIANCE_ACCEPT_APPLY, OnPushAcceptApply);
        AddPush(PortType.PUSH_ALLIANCE_DENY_APPLY, data => Raise(onPushDenyApplication, data));
        AddPush(PortType.PUSH_ALLIANCE_INVITE, OnPushInvite);
        AddPush(PortType.PUSH_ALLIANCE_REVOKE_INVITE, OnPushInvite);
        AddPush(PortType.PUSH_ALLIANCE_HELP_REQUEST, data => OnPushHelp(onPushHelpRequest, data));
        AddPush(PortType.PUSH_ALLIANCE_HELP_RESPONSE, data => OnPushHelp(onPushHelpResponse, data));
        AddPush(PortType.PUSH_ALLIANCE_HELP_COMPLETE, data => OnPushHelp(onPushHelpComplete, data));
        AddPush(PortType.PUSH_ALLIANCE_EMPOWER_TEMP_HIGHLORD, data => Raise(onPushEmpowerTempHighlord, data));
        AddPush(PortType.PUSH_ALLIANCE_REVOKE_TEMP_HIGHLORD, data => Raise(onPushRevokeTempHighlord, data));
        AddPush(PortType.PUSH_ALLIANCE_TEMP_HIGHT_LORD_TIMEUP, data => Raise(onPushTempHighlordTimeup, data));
        // The research list's reply tells whether a donation reward waits.
        AddPush(PortType.ALLIANCE_TECH_GET_INFO, AllianceUtilities.OnResearchesLoaded);
    }

    /// <summary>
    /// Forgets the listeners and the instance (a restart; MessageHub drops its ports itself).
    /// </summary>
    public void Dispose()
    {
        onJoin = null;
        onLeave = null;
        onHelpChanged = null;
        onInviteChanged = null;
        onPushJoin = null;
        onPushLeave = null;
        onPushDisban = null;
        onPushModify = null;
        onPushSetRank = null;
        onPushTransferHighlord = null;
        onPushLevelUpgrade = null;
        onPushAcceptApply = null;
        onPushDenyApplication = null;
        onPushHelpRequest = null;
        onPushHelpResponse = null;
        onPushHelpComplete = null;
        onPushEmpowerTempHighlord = null;
        onPushRevokeTempHighlord = null;
        onPushTempHighlordTimeup = null;
        _instance = null;
    }

    #region Requests

    public void CreateAlliance(string name, string acronym, string publicMessage, string language, int symbolCode, bool isPrivate, string powerLimit, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["name"] = name;
        postData["acronym"] = acronym;
        postData["public_message"] = publicMessage;
        postData["language"] = language;
        postData["symbol_code"] = symbolCode;
        postData["is_private"] = isPrivate ? 1 : 0;
        postData["power_limit"] = powerLimit;
        Send(PortType.ALLIANCE_CREATE_ALLAINCE, postData, callback, RaiseJoin);
    }

    public void Customize(string name, string acronym, int symbolCode, string language, string publicMessage, long powerLimit, bool isPrivate, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["name"] = name;
        postData["acronym"] = acronym;
        postData["symbol_code"] = symbolCode;
        postData["language"] = language;
        postData["public_message"] = publicMessage;
        postData["power_limit"] = powerLimit;
        postData["is_private"] = isPrivate ? 1 : 0;
        Send(PortType.ALLIANCE_SETUP_ALLIANCE, postData, callback, null);
    }

    public void SetupAllianceInfo(string language, string publicMessage, bool isPrivate, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["language"] = language;
        postData["public_message"] = publicMessage;
        postData["is_private"] = isPrivate ? 1 : 0;
        Send(PortType.ALLIANCE_SETUP_ALLIANCE_INFO, postData, callback, null);
    }

    public void ChangeJoinLimits(long levelLimit, long powerLimit, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["level_limit"] = levelLimit;
        postData["power_limit"] = powerLimit;
        Send(PortType.ALLIANCE_SET_JOIN_LIMIT, postData, callback, null);
    }

    /// <summary>
    /// Names the titles R5 (the high lord) to R1, as AllianceData.GetTitleName gives them back.
    /// </summary>
    public void ChangeRosterNames(string r5, string r4, string r3, string r2, string r1, Action<bool, object> callback)
    {
        Hashtable names = new Hashtable();
        names[DB.AllianceMemberData.TITLE_HIGH_LORD.ToString()] = r5;
        names[DB.AllianceMemberData.TITLE_DUKE.ToString()] = r4;
        names[DB.AllianceMemberData.TITLE_BARON.ToString()] = r3;
        names[DB.AllianceMemberData.TITLE_KNIGHT.ToString()] = r2;
        names[DB.AllianceMemberData.TITLE_VASSAL.ToString()] = r1;
        Hashtable postData = AlliancePost();
        postData[DB.AllianceData.Params.TITLE_NAMES] = names;
        Send(PortType.ALLIANCE_SET_ROSTER_NAME, postData, callback, null);
    }

    public void ChangeAllianceTag(string acronym, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["acronym"] = acronym;
        Send(PortType.ALLIANCE_EDIT_ALLIANCE_TAG, postData, callback, null);
    }

    public void ChangeAllianceName(string name, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["name"] = name;
        Send(PortType.ALLIANCE_EDIT_ALLIANCE_NAME, postData, callback, null);
    }

    /// <summary>
    /// Joins an open alliance at once.
    /// </summary>
    public void JoinAlliance(long allianceId, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        Send(PortType.ALLIANCE_JOIN_ALLIANCE, postData, callback, RaiseJoin);
    }

    /// <summary>
    /// Asks a private alliance to take the player.
    /// </summary>
    public void Apply(long allianceId, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        Send(PortType.ALLIANCE_APPLY_ALLIANCE, postData, callback, null);
    }

    public void RevokeApplication(long allianceId, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        Send(PortType.ALLIANCE_REVOKE_APPLY_BY_USER, postData, callback, null);
    }

    public void AcceptInvitation(long allianceId, Action<bool, object> callback)
    {
        AnswerInvitation(allianceId, true, callback);
    }

    public void DenyInvitation(long allianceId, Action<bool, object> callback)
    {
        AnswerInvitation(allianceId, false, callback);
    }

    private void AnswerInvitation(long allianceId, bool accept, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        postData["accept"] = accept ? 1 : 0;
        Send(PortType.ALLIANCE_DENY_OR_ACCEPT_INVITE_BY_USER, postData, callback, () =>
        {
            if (accept)
                RaiseJoin();
            if (onInviteChanged != null)
                onInviteChanged();
        });
    }

    /// <summary>
    /// The alliance's answer to a player's application.
    /// </summary>
    public void AcceptOrDenyApplication(long allianceId, long uid, bool accept, Action<bool, object> callback = null)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        postData["uid"] = uid;
        postData["accept"] = accept ? 1 : 0;
        Send(PortType.ALLIANCE_ACCEPT_OR_DENY_APPLY_BY_ALLIANCE, postData, callback, null);
    }

    public void SendInvite(long uid, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["invite_uid"] = uid;
        Send(PortType.ALLIANCE_SEND_INVITE, postData, callback, null);
    }

    public void Kick(long uid, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["uid"] = uid;
        Send(PortType.ALLIANCE_KICK_USER_FROM_ALLIANCE, postData, callback, null);
    }

    public void PromoteOrDemote(long uid, int title, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["uid"] = uid;
        postData["title"] = title;
        Send(PortType.ALLIANCE_SET_MEMBER_RANK, postData, callback, null);
    }

    public void TransferLeadership(long uid, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["uid"] = uid;
        Send(PortType.ALLIANCE_TRANSFER_HIGH_LORD, postData, callback, null);
    }

    public void LeaveAlliance(long allianceId, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        Send(PortType.ALLIANCE_LEAVE_ALLIANCE, postData, callback, RaiseLeave);
    }

    public void DisbanAlliance(long allianceId, Action<bool, object> callback)
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = allianceId;
        Send(PortType.ALLIANCE_DISBAN_ALLIANCE, postData, callback, RaiseLeave);
    }

    /// <summary>
    /// Asks the members for help with one of the player's jobs.
    /// </summary>
    public void AskHelp(long jobId, Action<bool, object> callback)
    {
        Hashtable postData = AlliancePost();
        postData["job_id"] = jobId;
        Send(PortType.ALLIANCE_ASK_FOR_HELP, postData, callback, RaiseHelpChanged);
    }

    /// <summary>
    /// Helps every request the player can help.
    /// </summary>
    public void HelpAll(Action<bool, object> callback)
    {
        Send(PortType.ALLIANCE_HELP_RESPONSE_ALL, AlliancePost(), callback, RaiseHelpChanged);
    }

    private static Hashtable AlliancePost()
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;
        return postData;
    }

    /// <summary>
    /// Sends the request; on success runs onSuccess (the manager's own events) before the
    /// caller's callback, which gets the result either way.
    /// </summary>
    private static void Send(string action, Hashtable postData, Action<bool, object> callback, Action onSuccess)
    {
        MessageHub.inst.GetPortByAction(action).SendRequest(postData, (ret, data) =>
        {
            if (ret && onSuccess != null)
                onSuccess();
            if (callback != null)
                callback(ret, data);
        }, true);
    }

    #endregion

    #region Pushes

    private static void AddPush(string action, Action<object> handler)
    {
        MessageHub.inst.GetPortByAction(action).AddEvent(handler);
    }

    private static void Raise(Action<object> handler, object data)
    {
        if (handler != null)
            handler(data);
    }

    private void RaiseJoin()
    {
        if (onJoin != null)
            onJoin();
    }

    private void RaiseLeave()
    {
        if (onLeave != null)
            onLeave();
    }

    private void RaiseHelpChanged()
    {
        if (onHelpChanged != null)
            onHelpChanged();
    }

    /// <summary>
    /// A member joined; when the player is the one who joined, onJoin follows.
    /// </summary>
    private void OnPushJoin(object data)
    {
        Raise(onPushJoin, data);
        if (PlayerData.inst.allianceId != 0 && IsAboutPlayer(data))
            RaiseJoin();
    }

    /// <summary>
    /// A member left or was kicked; when it is the player (no alliance any more), onLeave follows.
    /// </summary>
    private void OnPushLeave(object data)
    {
        Raise(onPushLeave, data);
        if (PlayerData.inst.allianceId == 0)
            RaiseLeave();
    }

    private void OnPushDisband(object data)
    {
        Raise(onPushDisban, data);
        if (PlayerData.inst.allianceId == 0)
            RaiseLeave();
    }

    /// <summary>
    /// The alliance took the player's application.
    /// </summary>
    private void OnPushAcceptApply(object data)
    {
        Raise(onPushAcceptApply, data);
        if (PlayerData.inst.allianceId != 0)
            RaiseJoin();
    }

    private void OnPushInvite(object data)
    {
        if (onInviteChanged != null)
            onInviteChanged();
    }

    private void OnPushHelp(Action<object> handler, object data)
    {
        Raise(handler, data);
        RaiseHelpChanged();
    }

    /// <summary>
    /// A push names its player by "uid"; one without names the player.
    /// </summary>
    private static bool IsAboutPlayer(object data)
    {
        Hashtable hash = data as Hashtable;
        long uid = PlayerData.inst.uid;
        if (hash != null)
            DB.DatabaseTools.UpdateData(hash, "uid", ref uid);
        return uid == PlayerData.inst.uid;
    }

    #endregion
}
