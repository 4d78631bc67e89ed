using System;
using System.Collections;
using DB;

/// <summary>
/// The alliance's rank rules (who may handle applications, invite, promote, demote, kick or hand
/// over the lead; titles as AllianceMemberData's: 0 a candidate, 1 to 4 the ranks R1 to R4, 5 the
/// temporary high lord, 6 the high lord), the rank icons, the member counts by rank, and the
/// research donation reward the member can collect.
/// </summary>
public static class AllianceUtilities
{
    /// <summary>
    /// Raised when the donation reward's tip changes (UpdateDevoteRewardTips).
    /// </summary>
    public static event Action OnAllianceDevoteRewardTipsUpdate;

    private static bool _devoteRewardable;

    private static bool _devoteRewardTipsViewed;

    /// <summary>
    /// A donation reward waits and the player has not looked at it yet.
    /// </summary>
    public static bool IsDevoteRewardAvailable
    {
        get { return _devoteRewardable && !_devoteRewardTipsViewed; }
    }

    public static void SetDevoteRewardTipsViewed(bool viewed)
    {
        _devoteRewardTipsViewed = viewed;
    }

    public static void UpdateDevoteRewardTips()
    {
        if (OnAllianceDevoteRewardTipsUpdate != null)
            OnAllianceDevoteRewardTipsUpdate();
    }

    /// <summary>
    /// Reads whether a donation reward waits ("alliance_devote_rewardable" 1) from the reply of
    /// "AllianceTech:getResearches" (AllianceManager listens to it); a new reward shows its tip
    /// again.
    /// </summary>
    public static void OnResearchesLoaded(object payload)
    {
        Hashtable data = payload as Hashtable;
        int rewardable = 0;
        if (!DatabaseTools.UpdateData(data, "alliance_devote_rewardable", ref rewardable))
            return;
        bool wasRewardable = _devoteRewardable;
        _devoteRewardable = rewardable == 1;
        if (_devoteRewardable && !wasRewardable)
            _devoteRewardTipsViewed = false;
        UpdateDevoteRewardTips();
    }

    /// <summary>
    /// Collects the donation reward; on success it is gone.
    /// </summary>
    public static void DevoteRewardCollect(Action<bool, object> callback)
    {
        MessageHub.inst.GetPortByAction(PortType.ALLIANCE_DEVOTE_REWARD_COLLECT).SendRequest(null, (ret, data) =>
        {
            if (ret)
            {
                _devoteRewardable = false;
                UpdateDevoteRewardTips();
            }
            if (callback != null)
                callback(ret, data);
        }, true);
    }

    private static bool IsLeader(int title)
    {
        return title >= AllianceMemberData.TITLE_DUKE;
    }

    /// <summary>
    /// R4 and up answer a candidate's application.
    /// </summary>
    public static bool CanHandleApplication(int yourTitle, int targetTitle)
    {
        return IsLeader(yourTitle) && targetTitle == 0;
    }

    /// <summary>
    /// R4 and up invite a player who is not in the alliance.
    /// </summary>
    public static bool CanInvite(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        return yourUid != targetUid && IsLeader(yourTitle) && targetTitle == 0;
    }

    /// <summary>
    /// R4 and up invite a member to teleport next to them.
    /// </summary>
    public static bool CanInviteTeleport(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        return yourUid != targetUid && IsLeader(yourTitle) && targetTitle != 0;
    }

    /// <summary>
    /// Only the high lord hands the lead to another member.
    /// </summary>
    public static bool CanTransfer(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        return yourUid != targetUid && yourTitle == AllianceMemberData.TITLE_HIGH_LORD && targetTitle != 0;
    }

    /// <summary>
    /// R4 and up raise a member below them by one rank, up to R4 and never to their own rank.
    /// </summary>
    public static bool CanPromote(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        return yourUid != targetUid && IsLeader(yourTitle) && targetTitle != 0 && targetTitle < AllianceMemberData.TITLE_DUKE && targetTitle + 1 < yourTitle;
    }

    /// <summary>
    /// R4 and up lower a member below them by one rank, down to R1.
    /// </summary>
    public static bool CanDemote(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        return yourUid != targetUid && IsLeader(yourTitle) && targetTitle > AllianceMemberData.TITLE_VASSAL && targetTitle < yourTitle;
    }

    /// <summary>
    /// R4 and up send away a member below them.
    /// </summary>
    public static bool CanKick(long yourUid, int yourTitle, long targetUid, int targetTitle)
    {
        return yourUid != targetUid && IsLeader(yourTitle) && targetTitle != 0 && targetTitle < yourTitle;
    }

    /// <summary>
    /// The rank's sprite of the member list's headers.
    /// </summary>
    public static string GetTitleIconPath(int title)
    {
        return "icon_alliance_rank_" + AllianceTitle.TitleToRank(title).ToLowerInvariant();
    }

    /// <summary>
    /// The rank's crown texture.
    /// </summary>
    public static string GetCrownIconPath(int title)
    {
        return "Texture/Alliance/alliance_crown_" + AllianceTitle.TitleToRank(title).ToLowerInvariant();
    }

    /// <summary>
    /// Counts the alliance's full members (status 0) by rank R4 to R1, all of them, and of each
    /// those online (UserData.online).
    /// </summary>
    public static void CalculateMembers(AllianceData allianceData, out int totalDukes, out int totalBarons, out int totalKnights, out int totalVassels, out int total, out int onlineDukes, out int onlineBarons, out int onlineKnights, out int onlineVassals, out int online)
    {
        totalDukes = totalBarons = totalKnights = totalVassels = total = 0;
        onlineDukes = onlineBarons = onlineKnights = onlineVassals = online = 0;
        if (allianceData == null)
            return;
        foreach (AllianceMemberData member in allianceData.members.datas.Values)
        {
            if (member.status != 0)
                continue;
            UserData user = DBManager.inst.DB_User.Get(member.uid);
            bool isOnline = user != null && user.online;
            total++;
            if (isOnline)
                online++;
            switch (member.title)
            {
                case AllianceMemberData.TITLE_DUKE:
                    totalDukes++;
                    if (isOnline)
                        onlineDukes++;
                    break;
                case AllianceMemberData.TITLE_BARON:
                    totalBarons++;
                    if (isOnline)
                        onlineBarons++;
                    break;
                case AllianceMemberData.TITLE_KNIGHT:
                    totalKnights++;
                    if (isOnline)
                        onlineKnights++;
                    break;
                case AllianceMemberData.TITLE_VASSAL:
                    totalVassels++;
                    if (isOnline)
                        onlineVassals++;
                    break;
            }
        }
    }
}
