/*
 * Fills the banner for an alliance resource building tile: the acronym plus the building name go
 * in the name label, and the state goes in parentheses in m_Status. When the building has no
 * custom name, its config type picks a localized default title for food, wood, ore or silver.
 */
using UnityEngine;
using DB;

public class PVPSuperMineBanner : SpriteBanner
{
    public TextMesh m_Status;

    public override void UpdateUI(TileData tile)
    {
        base.UpdateUI(tile);

        DB.AllianceData data = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
        DB.AllianceSuperMineData smData = tile.SuperMineData;

        string n = string.Empty;
        string s = string.Empty;

        if (data != null)
        {
            n += string.Format("({0})", data.allianceAcronym);
        }

        if (smData != null)
        {
            // The config row is used without a null check, so smData.ConfigId must exist in the
            // alliance buildings table.
            AllianceBuildingStaticInfo alliance_building_static_info = ConfigManager.inst.DB_AllianceBuildings.Get(smData.ConfigId);

            string defaultName = string.Empty;
            // Config types 3 to 6 map to the food, wood, ore and silver titles. Any other type
            // leaves defaultName empty, so an unnamed building then shows only the acronym.
            switch (alliance_building_static_info.type)
            {
                case 3:
                    {
                        defaultName = Utils.XLAT("alliance_resource_building_food_title");
                        break;
                    }
                case 4:
                    {
                        defaultName = Utils.XLAT("alliance_resource_building_wood_title");
                        break;
                    }
                case 5:
                    {
                        defaultName = Utils.XLAT("alliance_resource_building_ore_title");
                        break;
                    }
                case 6:
                    {
                        defaultName = Utils.XLAT("alliance_resource_building_silver_title");
                        break;
                    }
            }

            n += (!string.IsNullOrEmpty(smData.Name) ? smData.Name : defaultName);
            s = string.Format("({0})", GetStateString(smData.CurrentState));
        }

        this.Name = n;
        this.m_Status.text = s;
    }


    /// <summary>
    /// Complete shows the gathering label, and freeze reuses the storehouse's frozen label; unknown
    /// states give an empty string, shown as "()".
    /// </summary>
    public static string GetStateString(AllianceSuperMineData.State state)
    {
        switch (state)
        {
            case AllianceSuperMineData.State.UNCOMPLETE:
                return Utils.XLAT("alliance_fort_status_unfinished");
            case AllianceSuperMineData.State.BUILDING:
                return Utils.XLAT("alliance_fort_status_under_construction");
            case AllianceSuperMineData.State.COMPLETE:
                return Utils.XLAT("alliance_resource_building_status_gathering");
            case AllianceSuperMineData.State.FREEZE:
                return Utils.XLAT("alliance_storehouse_status_frozen");
            default:
                return string.Empty;
        }
    }
}
