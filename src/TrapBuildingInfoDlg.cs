/*
 * Shows a trap building's info panel. A sentence names the next trap this level does not yet
 * allow, or says all are unlocked. Two capacity rows follow, each comparing a local benefit base
 * with its calculated total. Both rows load icons from the first two benefit IDs.
 */
using System;
using UI;
using UnityEngine;

public class TrapBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UILabel contentLabel;
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;
    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;

    protected override void UpdateUI()
    {
        base.UpdateUI();
        // Units this building type can train, checked in list order.
        var units = BarracksManager.Instance.GetAllUnitsCanTrain(buildingInfo.Type);
        Unit_StatisticsInfo info = null;
        for (int i = 0; i < units.Count; i++)
        {
            // Picks the first unit whose required level is above this building's level, e.g. at
            // level 4 a unit requiring level 6 is chosen.
            if (units[i].Requirement_Value_1 > buildingInfo.Building_Lvl)
            {
                info = units[i];
                break;
            }
        }

        if (info != null)
        {
            // Keys "1" and "2" fill the placeholders in the localized sentence with the required
            // level and the unit's name.
            System.Collections.Generic.Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
            param["2"] = Utils.XLAT(info.Troop_Name_LOC_ID);
            param["1"] = info.Requirement_Value_1.ToString();
            contentLabel.text = I2.Loc.ScriptLocalization.GetWithPara("barracks_building_info_upgrade_bonuses_description", param);
        }
        else
        {
            // Reached when every unit's requirement is at or below the current level, or the list
            // is empty.
            contentLabel.text = Utils.XLAT("trap_factory_building_info_upgrade_bonuses_complete");
        }

        PropertyDefinition propertyDefinition1 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];
        nameLabel1.text = propertyDefinition1.Name;
        BuilderFactory.Instance.HandyBuild(texture1, propertyDefinition1.ImagePath, null);

        // Trap capacity base from local benefits, passed through "calc_trap_capacity"; both are
        // shown as whole numbers.
        float baseValue = DB.DBManager.inst.DB_Local_Benefit.Get("prop_trap_capacity_base_value").total;
        string calcID = "calc_trap_capacity";
        int finalValue = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, calcID);
        // For example, base 500 and final 650 show as 500 then +150.
        string sign = finalValue >= baseValue ? "+" : "-";
        valueLabel1.text = "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)baseValue) + "[-]" +
            "[54AE07]" + sign + Utils.ConvertNumberToNormalString((long)Math.Abs(finalValue - baseValue)) + "[-]";


        PropertyDefinition propertyDefinition2 = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_2)];
        nameLabel2.text = propertyDefinition2.Name;
        BuilderFactory.Instance.HandyBuild(texture2, propertyDefinition2.ImagePath, null);

        // The second row repeats the same pattern for trap training capacity.
        float baseValue1 = DB.DBManager.inst.DB_Local_Benefit.Get("prop_trap_training_capacity_base_value").total;
        string calcID1 = "calc_trap_training_capacity";
        int finalValue1 = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue1, calcID1);
        sign = finalValue1 >= baseValue1 ? "+" : "-";
        valueLabel2.text = "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)baseValue1) + "[-]" +
            "[54AE07]" + sign + Utils.ConvertNumberToNormalString((long)Math.Abs(finalValue1 - baseValue1)) + "[-]";
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        // Only texture1 is released here.
        BuilderFactory.Instance.Release(texture1);

        base.OnClose(orgParam);
    }
}
