/// <summary>
/// Fills the left side of a march slot for a fallen knight attacking a city. The name and icon come
/// from the NPC config entry for the march owner's uid, and the location text is written even when
/// that entry or the user is missing.
/// </summary>
public class AllianceWar_MainDlg_FallenKnight_City_Attack : AllianceWar_MainDlg_March_Slot
{
    protected override void SetLeftItems(DB.MarchData marchData, DB.UserData userData, Coordinate location)
    {
        NPC_Info npcInfo = ConfigManager.inst.DB_NPC.GetDataByUid(marchData.ownerUid);
        if (npcInfo != null && userData != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.leftIcon, npcInfo.icon, null);
            panel.leftName.text = npcInfo.LOC_Name;

            CustomIconLoader.Instance.requestCustomIcon(panel.leftIcon, userData.PortraitIconPath, userData.Icon, false);
        }
        panel.leftLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.leftLocation = location;
    }
}
