/*
 * Sets up a march slot for reinforcing an alliance fortress, with the march owner and its location
 * on the left and the target on the right. The right side always builds the fortress model and
 * takes its name from the fortress record at the target coordinate.
 */
using UnityEngine;

public class AllianceWar_MainDlg_Fortress_March_Reinforce : AllianceWar_MainDlg_March_Slot
{
    public override void Setup(long marchId)
    {
        DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            var userData1 = DB.DBManager.inst.DB_User.Get(marchData.ownerUid);
            var userData2 = DB.DBManager.inst.DB_User.Get(marchData.targetUid);
            SetLeftItems(marchData, userData1, marchData.ownerLocation);
            SetRightItems(marchData, userData2, marchData.targetLocation);

            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }

    protected override void SetRightItems(DB.MarchData marchData, DB.UserData userData, Coordinate location)
    {
        GameObject go = RegenerateTargetGameObject("tiles_alliance_fortress", panel.rightIcon.transform);
        if (go != null)
        {
            go.name = "fortress";
        }
            
        DB.AllianceFortressData allianceWarPointData = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(location);
        // The config lookup runs only when a fortress record exists at the coordinate.
        AllianceBuildingStaticInfo allianceData = allianceWarPointData != null ? ConfigManager.inst.DB_AllianceBuildings.Get(allianceWarPointData.ConfigId) : null;
        // The name is chosen in this order: the record's custom name, then the config's localized
        // name, then an empty string when no record exists at the coordinate.
        if (allianceWarPointData != null && !string.IsNullOrEmpty(allianceWarPointData.Name))
        {
            panel.rightName.text = allianceWarPointData.Name;
        }
        else
        {
            panel.rightName.text = allianceData != null ? allianceData.LocalName : string.Empty;
        }
        panel.rightLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        // data.rightLocation keeps the target coordinate alongside the displayed X and Y text.
        data.rightLocation = location;
    }
}
