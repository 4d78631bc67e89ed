/// <summary>
/// Sets up a rally slot where the player's side defends a city. Setup needs both the rally record
/// and the alliance war entry for the same id. It fills the upper list with the rally target and
/// its defender count, then the lower list with the rally owner and its rally member count, then
/// the target slot and the time. Both lists are built through the shared static param, and each
/// method overwrites the owner, count, flag and type fields before handing the param to its list.
/// </summary>
public class AllianceWar_MainDlg_City_Rally_Defense : AllianceWar_MainDlg_Rally_Slot
{
    public override void Setup(long rallyId)
    {
        if (IsDestroy)
            return;

        DB.RallyData rallyData = DB.DBManager.inst.DB_Rally.Get(rallyId);
        var warData = PlayerData.inst.allianceWarManager.GetData(rallyId);

        // When either record is missing, nothing is updated, and data.rallyId keeps its earlier
        // value.
        if (rallyData != null && warData != null)
        {
            data.rallyId = rallyId;
            SetupAboveList(rallyData, rallyData.targetUid, rallyData.targetAllianceId, warData.defenseCount);
            SetupBelowList(rallyData, rallyData.ownerUid, rallyData.ownerAllianceId, warData.rallyCount);
            SetupTargetSlot(rallyData);
            RefreshTime();
        }
    }
    
    protected override void SetupAboveList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        DB.UserData user = DB.DBManager.inst.DB_User.Get(uid);
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceId);

        // The portrait, name and custom icon are reset before the lookup, so an unknown user does
        // not show the previous slot's.
        AllianceWar_MainDlg_RallyList.param.ResetOwner();
        if (user != null)
        {
            // The alliance acronym goes in brackets before the name, so acronym ABC and name
            // Player1 give "[ABC]Player1". Without an alliance record only the name is shown.
            if (allianceData != null)
                AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", allianceData.allianceAcronym, user.userName);
            else
                AllianceWar_MainDlg_RallyList.param.ownerName = user.userName;

            AllianceWar_MainDlg_RallyList.param.ownerPortrait = user.portrait;
            AllianceWar_MainDlg_RallyList.param.ownerCustomIconUrl = user.Icon;
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        // The defending side is joinable and marked as not attacking; the lower list sets the
        // opposite.
        AllianceWar_MainDlg_RallyList.param.canJoin = true;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
        panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
    }
    
    protected override void SetupBelowList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        DB.UserData user = DB.DBManager.inst.DB_User.Get(uid);
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceId);

        AllianceWar_MainDlg_RallyList.param.ResetOwner();
        if (user != null)
        {
            if (allianceData != null)
                AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", allianceData.allianceAcronym, user.userName);
            else
                AllianceWar_MainDlg_RallyList.param.ownerName = user.userName;

            AllianceWar_MainDlg_RallyList.param.ownerPortrait = user.portrait;
            AllianceWar_MainDlg_RallyList.param.ownerCustomIconUrl = user.Icon;
        }
        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        // The rally owner's side cannot be joined from here and is flagged as the attacker.
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = true;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }
}
