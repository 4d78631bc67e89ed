/*
 * Shows a war rally building's rally capacity. UpdateUI truncates the first benefit value to an
 * int base and passes it with the "calc_rally_capacity" calculation to its own DrawBenefit.
 * DrawBenefit writes the property name, icon and base plus the change.
 */
using System;
using DB;
using UI;
using UnityEngine;

public class WarRallyBuildingInfoDlg : BuildingInfoBaseDlg 
{
	public UITexture texture1;
	public UILabel nameLabel1;
	public UILabel valueLabel1;

    protected override void UpdateUI() {
        base.UpdateUI();
        if (buildingInfo.Benefit_ID_1.Length > 0) {
            // The cast truncates, e.g. 120.7 becomes 120, and that int is the base for both the
            // calculation and the display.
            int baseValue = (int)buildingInfo.Benefit_Value_1; 
            DrawBenefit(buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse(buildingInfo.Benefit_ID_1), baseValue, "calc_rally_capacity", texture1);
        }
    }

    /// <summary>
    /// Takes an int base, so it hides any DrawBenefit of the same name with a different signature.
    /// </summary>
    private void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, int baseValue, string caclID, UITexture texture = null) {   
        PropertyDefinition propertyDefinition = ConfigManager.inst.DB_Properties[benefitInternalID];
        nameLabel.text = propertyDefinition.Name;
        if (texture != null) {
            BuilderFactory.Instance.HandyBuild(texture, propertyDefinition.ImagePath, null);
        }
        // The int base is widened to float for the calculation.
        float finalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, caclID);
        // The sign follows the base value here, so any positive base gets no sign and the change
        // prints as its absolute size; e.g. base 100 and final 130 show 100 followed by 30.
        string sign = baseValue > 0 ? string.Empty : "-";

        if (propertyDefinition.Format == PropertyDefinition.FormatType.Percent)
        {
    		valueLabel.text = propertyDefinition.ConvertToDisplayString(baseValue) + sign + propertyDefinition.ConvertToDisplayString(Math.Abs(finalValue - baseValue), true);
        }
        else
        {
            valueLabel.text = propertyDefinition.ConvertToDisplayString(baseValue) + sign + propertyDefinition.ConvertToDisplayString(Math.Abs(finalValue - baseValue), true);
        }
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        BuilderFactory.Instance.Release(texture1);

        base.OnClose(orgParam);
    }
}
