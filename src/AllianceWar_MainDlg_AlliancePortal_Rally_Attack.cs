/// <summary>
/// Fills the rally slot for an attack on an alliance boss: the lower list shows one non-joinable
/// boss entry, looked up by the rally's bossId in the alliance boss config, and the target slot
/// shows the rally.
/// </summary>
public class AllianceWar_MainDlg_AlliancePortal_Rally_Attack : AllianceWar_MainDlg_Rally_Slot
{
    protected override void SetupBelowList(DB.RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        AllianceBossInfo bossData = ConfigManager.inst.DB_AllianceBoss.Get(rallyData.bossId);
        // The level comes first, then the localized name; level 5 gives "Lv5 " followed by the
        // name.
        AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("Lv{0} {1}", bossData.bossLevel,
            I2.Loc.ScriptLocalization.Get(bossData.name, true));

        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.BOSS;
        AllianceWar_MainDlg_RallyList.param.bossIcon = bossData.ImagePath;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.memberCount = 1;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }


    protected override void SetupTargetSlot(DB.RallyData rallyData)
    {
        panel.targetSlot.Setup(rallyData.rallyId, 80f);
    }
}
