/*
 * Shows a storehouse's protected amount for each resource. Each resource is shown only once the
 * stronghold level reaches that resource's unlock level from game config, and is otherwise hidden.
 * DrawStoreage computes one shared protection value and divides it by each resource's load factor,
 * so rows differ only by that factor.
 */
using DB;
using System;
using UI;
using UnityEngine;

public class StoreHouseBuildingInfoDlg : BuildingInfoBaseDlg
{
    /// <summary>
    /// Row containers that are hidden when the resource is still locked.
    /// </summary>
    public GameObject wood;
    public GameObject food;
    public GameObject ore;
    public GameObject silver;
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;
    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;
    public UITexture texture3;
    public UILabel nameLabel3;
    public UILabel valueLabel3;
    public UITexture texture4;
    public UILabel nameLabel4;
    public UILabel valueLabel4;

    protected override void UpdateUI()
    {
        base.UpdateUI();

        // Defaults apply when a config row is missing; food and wood then show at any stronghold
        // level of zero or more.
        int foodValue = 0;
        int woodValue = 0;
        int oreValue = 10;
        int silverValue = 15;

        // The comparison uses the player's stronghold level, not this storehouse's level.
        int strongHoldLevel = PlayerData.inst.CityData.mStronghold.mLevel;
        GameConfigInfo gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
        if (gameConfigInfo != null)
        {
            foodValue = gameConfigInfo.ValueInt;
        }
        gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
        if (gameConfigInfo != null)
        {
            woodValue = gameConfigInfo.ValueInt;
        }
        gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
        if (gameConfigInfo != null)
        {
            oreValue = gameConfigInfo.ValueInt;
        }
        gameConfigInfo = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
        if (gameConfigInfo != null)
        {
            silverValue = gameConfigInfo.ValueInt;
        }

        if (strongHoldLevel >= woodValue)
        {
            // Wood fills the first label pair and food the second, which is the reverse of the
            // order the unlock values are read.
            this.DrawStoreage("wood_load", this.nameLabel1, Utils.XLAT("id_wood"), this.valueLabel1);
        }
        else
        {
            this.wood.SetActive(false);
        }

        if (strongHoldLevel >= foodValue)
        {
            this.DrawStoreage("food_load", this.nameLabel2, Utils.XLAT("id_food"), this.valueLabel2);
        }
        else
        {
            this.food.SetActive(false);
        }

        if (strongHoldLevel >= oreValue)
        {
            this.DrawStoreage("ore_load", this.nameLabel3, Utils.XLAT("id_ore"), this.valueLabel3);
        }
        else
        {
            this.ore.SetActive(false);
        }

        if (strongHoldLevel >= silverValue)
        {
            this.DrawStoreage("silver_load", this.nameLabel4, Utils.XLAT("id_silver"), this.valueLabel4);
        }
        else
        {
            this.silver.SetActive(false);
        }
    }

    /// <summary>
    /// Writes one resource row: the name, then the base protection scaled by the load factor, then
    /// the signed change.
    /// </summary>
    private void DrawStoreage(string loadSetting, UILabel nameLabel, string nameLabelString, UILabel valueLabel)
    {
        nameLabel.text = nameLabelString;
        // Every row uses the first benefit's property definition for formatting.
        var propertyDefinition = ConfigManager.inst.DB_Properties[int.Parse(buildingInfo.Benefit_ID_1)];

        // GetData's result is used without a null check, so each load setting must exist in
        // config.
        int loadValue = ConfigManager.inst.DB_GameConfig.GetData(loadSetting).ValueInt;

        float baseValue = (float)buildingInfo.Benefit_Value_1;
        // The protection base from local benefits goes through "calc_storage_protect"; the
        // building's own Benefit_Value_1 is the displayed base.
        float baseProtectValue = DBManager.inst.DB_Local_Benefit.Get("prop_storage_protect_base_value").total;
        float finalValue = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseProtectValue, "calc_storage_protect");
        // The sign is empty when the final value is at least the base, and "-" otherwise.
        string sign = finalValue >= baseValue ? string.Empty : "-";

        if (propertyDefinition.Format == PropertyDefinition.FormatType.Percent)
        {
            // Both parts are divided by the load factor, e.g. base 1000, final 1400 and load 2
            // give 500 followed by 200.
            valueLabel.text = propertyDefinition.ConvertToDisplayString(baseValue / loadValue) + sign + propertyDefinition.ConvertToDisplayString(Math.Abs((finalValue - baseValue) / loadValue), true);
        }
        else
        {
            valueLabel.text = propertyDefinition.ConvertToDisplayString(baseValue / loadValue) + sign + propertyDefinition.ConvertToDisplayString(Math.Abs((finalValue - baseValue) / loadValue), true);
        }
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        BuilderFactory.Instance.Release(texture1);

        base.OnClose(orgParam);
    }
}
