/*
 * Shows two crafting benefit rows for this building, crafting time and steel cost, each with a
 * property name, an icon and a value label. UpdateUI refreshes the base, then draws each row whose
 * benefit ID is non-empty. It passes the building's benefit value both as the shown value and as
 * the base that is compared with the player's current percentage.
 */
using UnityEngine;
using DB;
using System;
using UI;

public class ForgeBuildingInfoDlg : BuildingInfoBaseDlg
{
	public UITexture texture1;
	public UILabel nameLabel1;
	public UILabel valueLabel1;
	public UITexture texture2;
	public UILabel nameLabel2;
	public UILabel valueLabel2;

	protected override void UpdateUI()
	{
		base.UpdateUI ();
		if (buildingInfo.Benefit_ID_1.Length > 0) {
			DrawBenefit (buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse (buildingInfo.Benefit_ID_1), buildingInfo.Benefit_Value_1, "calc_crafting_time", texture1);
		}
		if (buildingInfo.Benefit_ID_2.Length > 0) {
			DrawBenefit (buildingInfo.Benefit_Value_2, nameLabel2, valueLabel2, int.Parse (buildingInfo.Benefit_ID_2), buildingInfo.Benefit_Value_2, "calc_crafting_steel_cost", texture2);
		}
	}

	private void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, double baseValue, string caclID, UITexture texture = null)
	{
		PropertyDefinition definition = ConfigManager.inst.DB_Properties [benefitInternalID];
		nameLabel.text = definition.Name;
		if (texture != null) {
			BuilderFactory.Instance.HandyBuild (texture, definition.ImagePath, null, true, false, string.Empty);
		}

		// The current percentage comes from the calc key alone. For example, a base of 0.05 with a
		// percentage of 0.2 shows display(0.05) + "+" + display(0.15), and a base of zero or less
		// gets "-".
		float tmpFinal = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage (caclID);
		string preSymbol = baseValue > 0 ? "+" : "-";
		if (definition.Format == PropertyDefinition.FormatType.Percent) {
			// Percent format uses the prefix-free variant with a positive flag, and other formats
			// use the plain display string.
			valueLabel.text = definition.ConvertToDisplayString (baseValue) + preSymbol + definition.ConvertToDisplayStringWithoutPreString(Math.Abs (tmpFinal - baseValue), true, true, baseValue > 0);
		} else {
			valueLabel.text = definition.ConvertToDisplayString (baseValue) + preSymbol + definition.ConvertToDisplayString(Math.Abs (tmpFinal - baseValue),  true, true);
		}
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{

		// Closing is left entirely to the base class.
		base.OnClose (orgParam);
	}
}
