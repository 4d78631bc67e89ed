/*
 * Sets up a rally slot where an alliance fortress is defended. Setup needs both the rally record
 * and the alliance war entry. It fills the upper list with the defenders and the lower list with
 * the rally owner's side, then sets the target slot and the time. The upper list starts from the
 * base class and then shows the fortress's name. The lower list is built here from the rally
 * owner's user and alliance.
 */
using UnityEngine;

public class AllianceWar_MainDlg_Fortress_Rally_Defense : AllianceWar_MainDlg_Rally_Slot
{
    public override void Setup(long rallyId)
    {
        if (IsDestroy)
            return;

        DB.RallyData rallyData = DB.DBManager.inst.DB_Rally.Get(rallyId);
        var warData = PlayerData.inst.allianceWarManager.GetData(rallyId);

        // If either record is missing, the slot stays as it was, including data.rallyId.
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
        base.SetupAboveList(rallyData, uid, allianceId, memberCount);

        // The fortress is found by the rally's fortressId. With no fortress, the altar's localized
        // name is shown; with a null rally, the name the base method set is kept.
        if (rallyData != null)
        {
            DB.AllianceFortressData allianceWarPointData = DB.DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);
            if (allianceWarPointData != null)
            {
                AllianceBuildingStaticInfo allianceData =
                    ConfigManager.inst.DB_AllianceBuildings.Get(allianceWarPointData.ConfigId);
                if (allianceWarPointData != null && !string.IsNullOrEmpty(allianceWarPointData.Name))
                {
                    AllianceWar_MainDlg_RallyList.param.ownerName = allianceWarPointData.Name;
                }
                else
                {
                    AllianceWar_MainDlg_RallyList.param.ownerName = allianceData.LocalName;
                }
            }
            else
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = Utils.XLAT("alliance_altar_name");
            }
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        // The defending fortress side is joinable and the lower list is not; neither side is
        // flagged as attacking.
        AllianceWar_MainDlg_RallyList.param.canJoin = true;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FORTRESS;
        panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    protected override void SetupBelowList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        DB.UserData user = DB.DBManager.inst.DB_User.Get(uid);
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(allianceId);

        // The portrait, name and custom icon are reset, so an unknown user does not keep the
        // earlier ones.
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
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FORTRESS;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    protected override void SetupTargetSlot(DB.RallyData rallyData)
    {
        if (rallyData != null)
        {
            // The rally id and 80f go to the target slot only when a rally is given.
            panel.targetSlot.Setup(rallyData.rallyId, 80f);
        }
    }
}
