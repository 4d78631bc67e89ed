/*
 * Sets up a rally slot for a fallen knight attack, keyed by a march id rather than a rally id.
 * Setup finds the knight war entry with that march id. It fills the upper list with the targeted
 * player and its defenders and the lower list with the knight. It then points the target slot at a
 * fortress or a city, depending on the knight config. RefreshTime drives the marching progress bar
 * from the march's start, end and duration.
 */
using UnityEngine;

public class AllianceWar_MainDlg_FallenKnight_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{

    public override void Setup(long marchId)
    {
        if (IsDestroy)
            return;

        DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            // Every knight march with a matching id is processed, because the loop does not stop
            // at the first match. With no match, neither list nor the target slot is touched, but
            // RefreshTime still runs.
            for (int i = 0; i < PlayerData.inst.allianceWarManager.knightMarches.Count; ++i)
            {
                AllianceWarManager.KnightWarData knightData = PlayerData.inst.allianceWarManager.knightMarches[i];
                if (PlayerData.inst.allianceWarManager.knightMarches[i].marchId == marchId)
                {
                    SetupAboveListByMarchData(marchData, marchData.targetUid, marchData.targetAllianceId, knightData.defenseCount);
                    SetupBelowListByMarchData(knightData);
                    // NameToLayer gives -1 when no layer named SmallViewport exists.
                    panel.targetSlot.layerIndex = LayerMask.NameToLayer("SmallViewport");
                    // Knights with this para_2 value target a fortress, found by the march's
                    // target coordinate; any other value shows the target city.
                    if (knightData.knightInfo.para_2 == "event_fallen_knight_army")
                    {
                        DB.AllianceFortressData allianceWarPointData = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(marchData.targetLocation);
                        if (allianceWarPointData != null)
                        {
                            panel.targetSlot.SetFortress(allianceWarPointData.fortressId);
                        }
                    }
                    else
                    {
                        panel.targetSlot.SetCity(marchData.targetCityId, 0.0f);
                    }
                }
            }
            RefreshTime();
        }
    }

    private void SetupAboveListByMarchData(DB.MarchData rallyData, long uid, long allianceId, int memberCount)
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
        AllianceWar_MainDlg_RallyList.param.canJoin = true;
        // Unlike the city defense slot, this upper list is joinable and also flagged as attacking.
        AllianceWar_MainDlg_RallyList.param.isAttack = true;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
        panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    private void SetupBelowListByMarchData(AllianceWarManager.KnightWarData knightData)
    {
        if (knightData != null)
        {
            AllianceWar_MainDlg_RallyList.param.ownerName = knightData.knightInfo.LOC_Name;
            AllianceWar_MainDlg_RallyList.param.ownerPortrait = knightData.knightInfo.iconIndex;
        }
        // The count shown for the knight side is the same defenseCount that is passed to the upper
        // list.
        AllianceWar_MainDlg_RallyList.param.memberCount = knightData.defenseCount;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FALLEN_KNIGHT;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }
    public override void OnDetailClick()
    {
        DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(data.marchId);
        if (marchData != null)
        {
            AllianceRallyDetailPopUp.Parameter param = new AllianceRallyDetailPopUp.Parameter();
            param.data_id = marchData.marchId;
            // The popup receives the march id as its data_id.
            UI.UIManager.inst.OpenDlg("Alliance/AllianceRallyDetialDlg", param, true, true, true);
        }
    }

    protected override void RefreshTime()
    {
        DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(data.marchId);
        // While the march is an expedition, the bar fills with elapsed time scaled by
        // oneOverTimeDuration, and the text shows the time left to endTime. For example, start
        // 100, now 130 and a factor of 1/60 give a bar value of 0.5.
        if (marchData != null && marchData.IsExpedition)
        {
            panel.rallyProgress.gameObject.SetActive(true);
            panel.rallyProgressText.text = string.Format("{0} {1}", Utils.XLAT("war_rally_marching"), Utils.FormatTime(marchData.endTime - NetServerTime.inst.ServerTimestamp, false, false));
            panel.rallyProgress.value = (float)(NetServerTime.inst.ServerTimestamp - marchData.startTime) * marchData.timeDuration.oneOverTimeDuration;
        }
        else
        {
            panel.rallyProgress.gameObject.SetActive(false);
            // Once the march is gone or is no longer an expedition, the bar hides and the alliance
            // war manager reloads its data.
            PlayerData.inst.allianceWarManager.LoadDatas();
        }
    }
}
