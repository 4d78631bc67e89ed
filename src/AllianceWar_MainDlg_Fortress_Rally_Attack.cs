/*
 * Adjusts the lower list of a rally slot for an attack on an alliance fortress. The base class
 * fills the list first. This override then replaces the owner name with the fortress's name, or
 * with the altar name when no fortress record matches the rally's fortressId. It then sets the
 * list up again as a non-joinable fortress entry.
 */
using UnityEngine;

public class AllianceWar_MainDlg_Fortress_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
    protected override void SetupBelowList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        base.SetupBelowList(rallyData, uid, allianceId, memberCount);

        // With a null rally, the owner name stays as the base method set it.
        if (rallyData != null)
        {
            DB.AllianceFortressData data = DB.DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);
            if (data != null)
            {
                DB.AllianceFortressData allianceWarPointData = DB.DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);
                if (allianceWarPointData != null)
                {
                    AllianceBuildingStaticInfo allianceData =
                        ConfigManager.inst.DB_AllianceBuildings.Get(allianceWarPointData.ConfigId);
                    // The fortress's custom name wins; otherwise the localized config name is
                    // used.
                    if (allianceWarPointData != null && !string.IsNullOrEmpty(allianceWarPointData.Name))
                    {
                        AllianceWar_MainDlg_RallyList.param.ownerName = allianceWarPointData.Name;
                    }
                    else
                    {
                        AllianceWar_MainDlg_RallyList.param.ownerName = allianceData.LocalName;
                    }
                }
            }
            else
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = Utils.XLAT("alliance_altar_name");
            }
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.FORTRESS;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }
    
    protected override void SetupTargetSlot(DB.RallyData rallyData)
    {
        // A null rally leaves the target slot untouched.
        if (rallyData != null)
        {
            panel.targetSlot.Setup(rallyData.rallyId, 80f);
        }
    }
}
