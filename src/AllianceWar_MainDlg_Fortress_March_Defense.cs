/*
 * Sets up a march slot where an alliance building is being defended. Setup puts the march target,
 * its user and its location on the left and the march owner on the right, then calls OnSecond with
 * the server time. The left side is drawn from the fortress record at the target coordinate, using
 * the same model and naming rules as the attack slot's right side.
 */
using UnityEngine;

public class AllianceWar_MainDlg_Fortress_March_Defense : AllianceWar_MainDlg_March_Slot
{
    public override void Setup(long marchId)
    {
        DB.MarchData marchData = DB.DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            // Here userData1 is the target user and userData2 is the owner, the reverse of the
            // reinforce slot's naming.
            var userData1 = DB.DBManager.inst.DB_User.Get(marchData.targetUid);
            var userData2 = DB.DBManager.inst.DB_User.Get(marchData.ownerUid);
            
            SetLeftItems(marchData, userData1, marchData.targetLocation);
            SetRightItems(marchData, userData2, marchData.ownerLocation);
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }

    protected override void SetLeftItems(DB.MarchData marchData, DB.UserData userData, Coordinate location)
    {
        DB.AllianceFortressData allianceWarPointData = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(location);
        if (allianceWarPointData != null)
        {
            GameObject build = null;
            AllianceBuildingStaticInfo allianceData =
                ConfigManager.inst.DB_AllianceBuildings.Get(allianceWarPointData.ConfigId);
            // A fortress type is placed 60 units up at 0.6 scale and a watch tower at the origin
            // at full scale. Other types get a name but no model.
            if (allianceData.type == (int)DB.DBManager.AllianceFortressType.FORTRESS)
            {
                build = RegenerateTargetGameObject("tiles_alliance_fortress", panel.leftIcon.transform);
                build.transform.localPosition = new Vector3(0f, 60f, 0f);
                build.transform.localScale = Vector3.one * 0.6f;
            }
            else if (allianceData.type == (int) DB.DBManager.AllianceFortressType.WATCH_TOWER)
            {
                build = RegenerateTargetGameObject("tiles_alliance_turret", panel.leftIcon.transform);
                build.transform.localPosition = Vector3.zero;
                build.transform.localScale = Vector3.one;
            }

            if (build != null)
            {
                var controller = build.GetComponent<AllianceFortressController>();
                if (controller)
                {
                    controller.UpdateForWarList(allianceWarPointData);
                }
            }

            // A custom name on the record found at the location wins over the localized config name.
            if (!string.IsNullOrEmpty(allianceWarPointData.Name))
            {
                panel.leftName.text = allianceWarPointData.Name;
            }
            else
            {
                panel.leftName.text = allianceData.LocalName;
            }
        }
        else 
        {
            // A coordinate with no fortress record shows the dragon altar, with its controller
            // reset and the localized altar name.
            GameObject go = RegenerateTargetGameObject("tiles_alliance_dragon_altar", panel.leftIcon.transform);
            if (go != null)
            {
                go.transform.localPosition = new Vector3(0f, 60f, 0f);
                go.transform.localScale = Vector3.one * 0.6f;
                var controller = go.GetComponent<AllianceDragonAltarController>();
                if (controller)
                {
                    controller.Reset();
                }
            }
            panel.leftName.text = Utils.XLAT("alliance_altar_name");

        }
        // The location text is written in every case; coordinate (12, 34) gives "X:12, Y:34".
        panel.leftLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.leftLocation = location;
    }
}
