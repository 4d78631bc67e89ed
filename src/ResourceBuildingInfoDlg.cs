/*
 * Shows a resource building's hourly output and storage. Each row compares the building's base
 * figure with the live value from its controller. The controller is found through CitadelSystem
 * from buildingItem and cast to BuildingControllerResource, so both rows need that controller.
 * Both textures are loaded here and released in OnClose.
 */
using System;
using DB;
using UI;
using UnityEngine;

public class ResourceBuildingInfoDlg : BuildingInfoBaseDlg
{
	public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;
    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;

    protected override void UpdateUI() {
        base.UpdateUI();
        BuildingInfo info = buildingInfo;
        // Benefit_ID_1 and Benefit_ID_2 are parsed unconditionally, so both must be numeric.
        PropertyDefinition propertyDefinition1 = ConfigManager.inst.DB_Properties[int.Parse(info.Benefit_ID_1)];
        nameLabel1.text = propertyDefinition1.Name;
        BuilderFactory.Instance.HandyBuild(texture1, propertyDefinition1.ImagePath, null);

        double baseValue = info.GenerateInHour;
        BuildingControllerResource buildingControler = CitadelSystem.inst.GetBuildControllerFromBuildingItem(buildingItem) as BuildingControllerResource;
        // GenerateSpeed is scaled by 3600 to compare with the hourly base; e.g. a speed of 0.5
        // gives 1800.
        float finalValue = (float)(buildingControler.GenerateSpeed) * 3600;
        string sign = finalValue >= baseValue ? "+" : "-";
        // With base 1500 and final 1800 the label reads 1500 then +300.
        valueLabel1.text = "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)baseValue) + "[-]" +
            "[54AE07]" + sign + Utils.ConvertNumberToNormalString((long)Math.Abs(finalValue - baseValue)) + "[-]";


        PropertyDefinition propertyDefinition2 = ConfigManager.inst.DB_Properties[int.Parse(info.Benefit_ID_2)];
        nameLabel2.text = propertyDefinition2.Name;
        BuilderFactory.Instance.HandyBuild(texture2, propertyDefinition2.ImagePath, null);

        double baseValue1 = info.Storage;
        // Storage is compared the same way, the controller's StorageMaxValue against the
        // building's base Storage.
        float finalValue1 = (float)(buildingControler.StorageMaxValue);
        sign = finalValue1 >= baseValue1 ? "+" : "-";
        valueLabel2.text = "[B4B4B4]" + Utils.ConvertNumberToNormalString((long)baseValue1) + "[-]" +
            "[54AE07]" + sign + Utils.ConvertNumberToNormalString((long)Math.Abs(finalValue1 - baseValue1)) + "[-]";
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        BuilderFactory.Instance.Release(texture1);
        BuilderFactory.Instance.Release(texture2);
        base.OnClose(orgParam);
    }
}
