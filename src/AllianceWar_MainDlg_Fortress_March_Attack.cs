/*
 * Replaces the right side of a march slot for an attack on an alliance building. The coordinate is
 * matched to a fortress record. That record's config type picks which model to build under the
 * right icon, and its name fills the label. With no record at the coordinate, the right side shows
 * a dragon altar instead.
 */
using UnityEngine;

public class AllianceWar_MainDlg_Fortress_March_Attack : AllianceWar_MainDlg_March_Slot
{
    protected override void SetRightItems(DB.MarchData marchData, DB.UserData userData, Coordinate location)
    {
        DB.AllianceFortressData allianceWarPointData = DB.DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(location);
        if (allianceWarPointData != null)
        {
            GameObject build = null;
            AllianceBuildingStaticInfo allianceData =
                ConfigManager.inst.DB_AllianceBuildings.Get(allianceWarPointData.ConfigId);
            // Fortresses are drawn 60 units up at 0.6 scale, and watch towers at the origin at
            // full scale. Any other type builds no model but still gets a name.
            if (allianceData.type == (int)DB.DBManager.AllianceFortressType.FORTRESS)
            {
                build = RegenerateTargetGameObject("tiles_alliance_fortress", panel.rightIcon.transform);
                build.transform.localPosition = new Vector3(0f, 60f, 0f);
                build.transform.localScale = Vector3.one * 0.6f;
            }
            else if (allianceData.type == (int) DB.DBManager.AllianceFortressType.WATCH_TOWER)
            {
                build = RegenerateTargetGameObject("tiles_alliance_turret", panel.rightIcon.transform);
                build.transform.localPosition = Vector3.zero;
                build.transform.localScale = Vector3.one;
            }

            if (build != null)
            {
                // The controller, when present, receives the same fortress record that was found
                // at the coordinate.
                var controller = build.GetComponent<AllianceFortressController>();
                if (controller)
                {
                    controller.UpdateForWarList(allianceWarPointData);
                }
            }

            // The fortress found at the coordinate supplies the name. A custom
            // name on that record is used first, with the config's localized name as the fallback.
            if (!string.IsNullOrEmpty(allianceWarPointData.Name))
            {
                panel.rightName.text = allianceWarPointData.Name;
            }
            else
            {
                panel.rightName.text = allianceData.LocalName;
            }
        }
        else
        {
            // A coordinate with no fortress record is shown as the altar, with its controller
            // reset and its localized name.
            GameObject go = RegenerateTargetGameObject("tiles_alliance_dragon_altar", panel.rightIcon.transform);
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
            panel.rightName.text = Utils.XLAT("alliance_altar_name");
        }
        panel.rightLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        // The coordinate is kept in data.rightLocation as well as shown; coordinate (12, 34) is
        // shown as "X:12, Y:34".
        data.rightLocation = location;
    }
}
