/*
 * Shows the watchtower's upgrade description as a fixed translated text below the base dialog's
 * contents.
 */
using UI;
using UnityEngine;

public class WatchTowerBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UILabel contentLabel;

    protected override void UpdateUI()
    {
        base.UpdateUI();

        contentLabel.text = Utils.XLAT("watchtower_building_info_upgrade_bonuses_description");
    }
}
