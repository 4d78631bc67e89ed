/*
 * Shows the university's upgrade note, switching to a completion message at level 30.
 */
using UI;
using UnityEngine;

public class UniversityBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UILabel contentLabel;

    protected override void UpdateUI()
    {
        base.UpdateUI();

        // Levels below 30 show the upgrade description; level 30 or above shows the completion
        // text.
        if (this.buildingInfo.Building_Lvl < 30)
        {
            contentLabel.text = Utils.XLAT("university_building_info_upgrade_bonuses_description");
        }
        else
        {
            contentLabel.text = Utils.XLAT("university_building_info_upgrade_bonuses_complete");
        }
    }
}
