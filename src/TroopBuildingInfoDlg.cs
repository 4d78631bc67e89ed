/*
 * Shows a troop building's upgrade note. It names the next unit that needs a higher building
 * level, or shows a completion message when there is none.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class TroopBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UILabel contentLabel;

    protected override void UpdateUI()
    {
        base.UpdateUI();
        var units = BarracksManager.Instance.GetAllUnitsCanTrain(buildingInfo.Type);
        Unit_StatisticsInfo info = null;
        // Scans in list order and stops at the first unit whose required level exceeds the current
        // one.
        for (int i = 0; i < units.Count; i++)
        {
            if (units[i].Requirement_Value_1 > buildingInfo.Building_Lvl)
            {
                info = units[i];
                break;
            }
        }

        // Placeholder "1" takes the required level and "2" the translated unit name.
        if (info != null)
        {
            System.Collections.Generic.Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
            param["2"] = Utils.XLAT(info.Troop_Name_LOC_ID);
            param["1"] = info.Requirement_Value_1.ToString();
            contentLabel.text = I2.Loc.ScriptLocalization.GetWithPara("barracks_building_info_upgrade_bonuses_description", param);
        }
        else
        {
            // Shown when no unit needs a higher level than this building has.
            contentLabel.text = Utils.XLAT("barracks_building_info_upgrade_bonuses_complete");
        }
    }
}
