/*
 * Shows a market's info panel with up to two benefits, each drawn only when its ID slot is
 * non-empty. The first goes through DrawBenefit with the trade-capacity calculation. The second
 * shows the trade tax rate from the building data beside the reduction from the tax calculation.
 * OnClose releases both textures before the base class closes the dialog.
 */
using DB;
using System;
using UI;
using UnityEngine;

public class MarketBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;
    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;

    protected override void UpdateUI() {
        base.UpdateUI();
        if (buildingInfo.Benefit_ID_1.Length > 0) {
            // Benefit_Value_1 is passed as both the value and the base for the calculation.
            DrawBenefit(buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse(buildingInfo.Benefit_ID_1), buildingInfo.Benefit_Value_1, "calc_trade_capacity", texture1);
        }
        if (buildingInfo.Benefit_ID_2.Length > 0) {
            PropertyDefinition propertyDefinition = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
            // The tax calculation starts from zero, so finalValue is what the calculation adds on
            // its own.
            float baseValue = 0;
            float finalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, "calc_tradetax");
            float difValue = (float)buildingInfo.Benefit_Value_2 - finalValue;
            nameLabel2.text = propertyDefinition.Name;
            // Rates are shown as percentages to two places, e.g. a 0.10 rate with finalValue 0.04
            // reads 10% then a green -6%; the minus is always written.
            valueLabel2.text = Math.Round(buildingInfo.Benefit_Value_2 * 100, 2) + "%" + "[00FF00]-" + Math.Round(difValue * 100, 2) + "%[-]";
        }
    }

    /// <summary>
    /// Loads the property's name and icon, runs the base value through the given calculation, then
    /// writes the base followed by the signed difference.
    /// </summary>
    private void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, double baseValue, string caclID, UITexture texture = null) {   
        PropertyDefinition propertyDefinition = ConfigManager.inst.DB_Properties[benefitInternalID];
        nameLabel.text = propertyDefinition.Name;
        if (texture != null) {
            BuilderFactory.Instance.HandyBuild(texture, propertyDefinition.ImagePath, null);
        }
        float finalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)baseValue, caclID);
        // The sign depends only on whether finalValue is positive; the size of the change always
        // comes from Math.Abs.
        string sign = finalValue > 0 ? string.Empty : "-";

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
        BuilderFactory.Instance.Release(texture2);
        base.OnClose(orgParam);
    }
}
