/*
 * Shows a hospital's info panel on top of the base dialog's contents. The first row shows the
 * first benefit's property name and this level's wounded value. The second row shows total wounded
 * capacity as a grey base value followed by a green signed bonus.
 */
using DB;
using System;
using UI;
using UnityEngine;

public class HospitalBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;
    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;

    protected override void UpdateUI()
    {
        base.UpdateUI();

        // The benefit value is truncated to int for display, e.g. 1500.9 shows as 1500.
        int wounded = (int)buildingInfo.Benefit_Value_1;
        PropertyDefinition propertyDefinition1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        nameLabel1.text = propertyDefinition1.Name;
        valueLabel1.text = wounded.ToString();

        nameLabel2.text = Utils.XLAT("hospital_total_wounded_capacity");
        // Base capacity comes from local benefit data and is passed through the
        // "calc_healing_capacity" calculation to get the boosted total.
        float baseValue = DBManager.inst.DB_Local_Benefit.Get("prop_healing_capacity_base_value").total;
        string calcID = "calc_healing_capacity";
        int finalValue = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, calcID);
        // With base 1000 and final 1250 the label reads 1000 then +250; a lower final would show -
        // with the absolute difference.
        string sign = finalValue >= baseValue ? "+" : "-";
        valueLabel2.text = "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)baseValue) + "[-]" +
            "[54AE07]" + sign + Utils.ConvertNumberToNormalString((long)Math.Abs(finalValue - baseValue)) + "[-]";
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        BuilderFactory.Instance.Release(texture1);
        BuilderFactory.Instance.Release(texture2);
        base.OnClose(orgParam);
    }
}
