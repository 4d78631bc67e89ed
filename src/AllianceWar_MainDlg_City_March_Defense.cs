/// <summary>
/// Sets up a defense march slot from the march record: the target player at the target location on
/// the left, and the march owner at the owner location on the right.
/// </summary>
public class AllianceWar_MainDlg_City_March_Defense : AllianceWar_MainDlg_March_Slot
{
    public override void Setup(long marchId)
    {
        DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            var userData1 = DB.DBManager.inst.DB_User.Get(marchData.ownerUid);
            var userData2 = DB.DBManager.inst.DB_User.Get(marchData.targetUid);
            SetLeftItems(marchData,userData2, marchData.targetLocation);
            SetRightItems(marchData,userData1, marchData.ownerLocation);

            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }
}
