/*
 * Shows up to three benefit rows for this building: reinforcement capacity, alliance help time and
 * the maximum number of alliance helps. Capacity is drawn by the inherited DrawBenefit, keyed by a
 * property name. The two help rows go through DrawBenefit2, which starts from a base number in the
 * game config and compares it with the calc table's final value. Each row is drawn only when its
 * benefit ID string is non-empty, and only after the base UpdateUI has run. OnClose releases the
 * three textures before handing off to the base close.
 */
using UnityEngine;
using DB;
using System;
using UI;


public class EmbassyBuildingInfoDlg : BuildingInfoBaseDlg
{
	public UITexture texture1;
	public UILabel nameLabel1;
	public UILabel valueLabel1;
	public UITexture texture2;
	public UILabel nameLabel2;
	public UILabel valueLabel2;
	public UITexture texture3;
	public UILabel nameLabel3;
	public UILabel valueLabel3;

	protected override void UpdateUI()
	{
		base.UpdateUI ();
		if (buildingInfo.Benefit_ID_1.Length > 0) {
			// The fifth argument is a string, so this call binds to the inherited overload that
			// takes a property key, not to the private int overload below.
			DrawBenefit (buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse (buildingInfo.Benefit_ID_1), "prop_city_reinforcement_capacity_base_value", "calc_city_reinforcement_capacity");
		}
		if (buildingInfo.Benefit_ID_2.Length > 0) {
			// The config lookup happens inside its branch, so it is made only when this row is
			// shown.
			int timeBase = ConfigManager.inst.DB_GameConfig.GetData ("alliance_help_time_base").ValueInt;
			DrawBenefit2 (buildingInfo.Benefit_Value_2, nameLabel2, valueLabel2, int.Parse (buildingInfo.Benefit_ID_2), timeBase, "calc_alliance_help");
		}
		if (buildingInfo.Benefit_ID_3.Length > 0) {
			int timeBase = ConfigManager.inst.DB_GameConfig.GetData ("alliance_help_max_times_base").ValueInt;
			DrawBenefit2 (buildingInfo.Benefit_Value_3, nameLabel3, valueLabel3, int.Parse (buildingInfo.Benefit_ID_3), timeBase, "calc_alliance_help_max");
		}
	}

	private void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, int baseValue, string caclID, UITexture texture = null)
	{
		PropertyDefinition definition = ConfigManager.inst.DB_Properties [benefitInternalID];
		nameLabel.text = definition.Name;
		if (texture != null) {
			BuilderFactory.Instance.HandyBuild (texture, definition.ImagePath, null, true, false, string.Empty);
		}

		// The calc table turns the integer base into a final value. The label then shows the base
		// followed by the gap to that final value.
		float tmpFinal = ConfigManager.inst.DB_BenefitCalc.GetFinalData (baseValue, caclID);

		string preSymbol = tmpFinal > 0 ? string.Empty : "-";
		if (definition.Format == PropertyDefinition.FormatType.Percent) {
			valueLabel.text = definition.ConvertToDisplayString (baseValue) + preSymbol + definition.ConvertToDisplayString (Math.Abs (tmpFinal - baseValue),  true, true);
		} else {
			valueLabel.text = definition.ConvertToDisplayString (baseValue) + preSymbol + definition.ConvertToDisplayString (Math.Abs (tmpFinal - baseValue),  true, true);
		}
	}

	private void DrawBenefit2(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, int baseValue, string caclID, UITexture texture = null)
	{
		PropertyDefinition definition = ConfigManager.inst.DB_Properties [benefitInternalID];
		nameLabel.text = definition.Name;
		if (texture != null) {
			BuilderFactory.Instance.HandyBuild (texture, definition.ImagePath, null, true, false, string.Empty);
		}

		// This is computed before baseValue is raised, so the calc works from the config base
		// alone.
		float tmpFinal = ConfigManager.inst.DB_BenefitCalc.GetFinalData (baseValue, caclID);

		// For example, a base of 60 with a building value of 10 and a final value of 90 gives
		// baseValue 70 and a label of display(70) followed by display(20). The int cast drops any
		// fraction of the building value.
		baseValue += (int)benifitValue;
		// No sign is added when the value is positive, and zero or below gets "-".
		string preSymbol = baseValue > 0 ? string.Empty : "-";
		if (definition.Format == PropertyDefinition.FormatType.Percent) {
			valueLabel.text = definition.ConvertToDisplayString (baseValue) + preSymbol + definition.ConvertToDisplayString (Math.Abs (tmpFinal - baseValue),  true, true);
		} else {
			valueLabel.text = definition.ConvertToDisplayString (baseValue) + preSymbol + definition.ConvertToDisplayString (Math.Abs (tmpFinal - baseValue),  true, true);
		}
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		// The textures are released before base.OnClose runs.
		BuilderFactory.Instance.Release (texture1);
		BuilderFactory.Instance.Release (texture2);
		BuilderFactory.Instance.Release (texture3);
		base.OnClose (orgParam);
	}
}
