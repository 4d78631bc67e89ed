/*
 * Shows the total hourly production of one resource kind. The Type field selects the building type
 * string and, as a side effect, sets the localized caption. Start then sums GenerateSpeedInHour
 * over every building of that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class CityResouceStatsItem : MonoBehaviour
{
    public enum Type
    {
        Food,
        Wood,
        Ore,
        Silver,
    }

    public UILabel label;
    public UILabel resName;
    public Type type;

    /// <summary>
    /// Food, Wood, Ore and Silver map to farm, lumber_mill, mine and house. The switch also writes
    /// resName, so calling it changes the caption.
    /// </summary>
    private string GetBuildType()
    {
        string result = string.Empty;
        switch (type)
        {
            case Type.Food:
                result = "farm";
                resName.text = ScriptLocalization.Get("city_stats_total_food_production", true);
                break;
            case Type.Wood:
                result = "lumber_mill";
                resName.text = ScriptLocalization.Get("city_stats_total_wood_production", true);
                break;
            case Type.Ore:
                result = "mine";
                resName.text = ScriptLocalization.Get("city_stats_total_iron_production", true);
                break;
            case Type.Silver:
                result = "house";
                resName.text = ScriptLocalization.Get("city_stats_total_silver_production", true);
                break;
        }
        return result;
    }

    void Start()
    {
        List<CityManager.BuildingItem> list = CityManager.inst.GetBuildingsByType(GetBuildType());
        double rate = 0;
        // Each building's value is already rounded, so the total is a sum of rounded values:
        // 1234.4 and 100.6 give 1234 + 101 = 1335.
        for (int i = 0; i < list.Count; i++)
        {
            ResouceGenSpeedData data = new ResouceGenSpeedData();
            data.SetData(list[i]);
            rate += data.GenerateSpeedInHour;
        }
        // Computed once in Start and not refreshed afterwards.
        label.text = rate.ToString() + "/h";
    }

    void Update()
    {

    }
}
