/// <summary>
/// Fills the rally slot for a boss attack. The boss is looked up first in the GVE boss config; when
/// that has no entry for the rally's bossId, the lookup moves to the world boss records and then to
/// their world boss config. The lower list shows the boss as one non-joinable entry.
/// </summary>
public class AllianceWar_MainDlg_Bose_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
    protected override void SetupBelowList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        ConfigGveBossData bossData = ConfigManager.inst.DB_GveBoss.GetData(rallyData.bossId);
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.BOSS;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.memberCount = 1;

        // Both lookups use rallyData.bossId. When neither finds a boss, ownerName and bossIcon are
        // not assigned here, so the shared static param keeps whatever they held before.
        if (bossData != null)
        {
            AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("Lv{0} {1}", bossData.boss_level, I2.Loc.ScriptLocalization.Get(bossData.name, true));
            AllianceWar_MainDlg_RallyList.param.bossIcon = bossData.ImagePath;
        }
        else
        {
            DB.WorldBossData wbData = DB.DBManager.inst.DB_WorldBossDB.Get(rallyData.bossId);
            if (wbData != null)
            {
                WorldBossStaticInfo staticInfo = ConfigManager.inst.DB_WorldBoss.GetData(wbData.configId);
                if (staticInfo != null)
                {
                    AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("Lv{0} {1}", staticInfo.Level, staticInfo.LocalName);
                    AllianceWar_MainDlg_RallyList.param.bossIcon = staticInfo.ImagePath;
                }
            }
        }

        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }


    protected override void SetupTargetSlot(DB.RallyData rallyData)
    {
        panel.targetSlot.Setup(rallyData.rallyId, 80f);
    }
}
