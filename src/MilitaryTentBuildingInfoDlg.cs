/*
 * Shows a military tent's info panel. The first row shows the second benefit's name and this
 * level's value as an int. The second row shows total training capacity as a grey base and a green
 * signed bonus from the "calc_training_capacity" calculation.
 */
using DB;
using System;
using UI;
using UnityEngine;

public class MilitaryTentBuildingInfoDlg : BuildingInfoBaseDlg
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

        // This panel reads the second benefit slot, not the first, for its first row.
        int trap = (int)buildingInfo.Benefit_Value_2;
        PropertyDefinition propertyDefinition1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        nameLabel1.text = propertyDefinition1.Name;
        valueLabel1.text = trap.ToString();

        nameLabel2.text = Utils.XLAT("military_tent_total_capacity");
        float baseValue = DBManager.inst.DB_Local_Benefit.Get("prop_army_training_capacity_base_value").total;
        string calcID = "calc_training_capacity";
        int finalValue = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, calcID);
        // For example, a base of 2000 and a final of 2300 display as 2000 then +300.
        string sign = finalValue >= baseValue ? "+" : "-";
        valueLabel2.text = "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)baseValue) + "[-]" +
            "[54AE07]" + sign + Utils.ConvertNumberToNormalString((long)Math.Abs(finalValue - baseValue)) + "[-]";
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }
}
