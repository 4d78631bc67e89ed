/*
 * Shows two benefit rows for this building, a light and a dark dragon cost reduction, each with a
 * property name, an optional icon and a value label that pairs the building's own benefit with the
 * player's current total. UpdateUI runs the base refresh first, then fills each row whose benefit
 * ID string is set. OnClose releases both icons before the base close runs.
 */
using UnityEngine;
using DB;
using System;
using UI;


public class DragonLiarBuildingInfoDlg : BuildingInfoBaseDlg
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
		// An empty ID skips the row, and a non-numeric ID makes int.Parse throw.
		if (buildingInfo.Benefit_ID_1.Length > 0) {
			DrawBenefit (buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse (buildingInfo.Benefit_ID_1), "prop_dragon_light_reduce_percent", "calc_dragon_light_cost", texture1);
		}
		if (buildingInfo.Benefit_ID_2.Length > 0) {
			DrawBenefit (buildingInfo.Benefit_Value_2, nameLabel2, valueLabel2, int.Parse (buildingInfo.Benefit_ID_2), "prop_dragon_dark_reduce_percent", "calc_dragon_dark_cost", texture2);
		}
	}

	protected override void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, string baseBenefitID, string caclID, UITexture texture = null)
	{
		PropertyDefinition definition = ConfigManager.inst.DB_Properties [benefitInternalID];
		nameLabel.text = definition.Name;
		if (texture != null) {
			BuilderFactory.Instance.HandyBuild (texture, definition.ImagePath, null, true, false, string.Empty);
		}

		float value = (float)benifitValue;
		float total = 0;
		total = DBManager.inst.DB_Local_Benefit.Get(baseBenefitID).total;

		float tmpFinal = total;
		// The sign follows the building value. For example, a value of 0.1 with a total of 0.25
		// shows display(0.1) + "+" + display(0.15), while a value of zero or less gets "-".
		string preSymbol = value > 0 ? "+" : "-";
		if (definition.Format == PropertyDefinition.FormatType.Percent) {
			// Percent values use the prefix-free display variant and pass whether the value is
			// positive.
			valueLabel.text = definition.ConvertToDisplayString (value) + preSymbol + definition.ConvertToDisplayStringWithoutPreString(Math.Abs (tmpFinal - value), true, true, value > 0);
		} else {
			valueLabel.text = definition.ConvertToDisplayString (value) + preSymbol + definition.ConvertToDisplayString(Math.Abs (tmpFinal - value), true, true);
		}
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		BuilderFactory.Instance.Release (texture1);
		BuilderFactory.Instance.Release (texture2);
		base.OnClose (orgParam);
	}
}
