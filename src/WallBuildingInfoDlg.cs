/*
 * Shows a wall's defense benefit by passing its property, base-value key and calculation ID to the
 * inherited DrawBenefit.
 */
using DB;
using UI;
using UnityEngine;

public class WallBuildingInfoDlg : BuildingInfoBaseDlg
{
	public UITexture texture1;
	public UILabel nameLabel1;
	public UILabel valueLabel1;

	protected override void UpdateUI() {
        base.UpdateUI();
        // The row is drawn only when the first benefit slot is filled, but texture1 is released in
        // OnClose either way.
        if (buildingInfo.Benefit_ID_1.Length > 0) {
            DrawBenefit(buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse(buildingInfo.Benefit_ID_1),"prop_city_defense_base_value", "calc_city_defense", texture1);
        }
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        BuilderFactory.Instance.Release(texture1);
        
        base.OnClose(orgParam);
    }
}
