/*
 * Builds the table for a building type's "more info" grid. PrepareDataMap maps every listed
 * building type to the same builder, PrepareLevels. That builder fills the caller's header and row
 * arrays through ref parameters. The benefit columns come from the given row's benefit slots that
 * are marked for display, with duplicates removed. Each level's row then reads its own value for
 * each of those benefit ids.
 */
using System.Collections.Generic;

/// <summary>
/// How the "more info" popup of a building type fills its grid: a header row and one row per
/// level, with the level, the power, and each benefit the building shows.
/// </summary>
public static class BuildingInfoUtils
{
    /// <summary>
    /// The parameters are ref so that the builder can replace the caller's header array and row
    /// list with new ones.
    /// </summary>
    public delegate void PrepareData(ref string[] header, ref List<string[]> elements, BuildingInfo info);

    private static readonly string[] BuildingTypes =
    {
        "stronghold", "walls", "farm", "lumber_mill", "mine", "house", "barracks", "range", "stables", "sanctum",
        "workshop", "fortress", "forge", "marketplace", "storehouse", "university", "hospital", "embassy",
        "war_rally", "watchtower", "dragon_lair", "military_tent", "wish_well", "parade_ground",
    };

    /// <summary>
    /// The grid builder of each building type.
    /// </summary>
    public static readonly Dictionary<string, PrepareData> PrepareDataMap = CreateMap();

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each entry in BuildingTypes must be unique.
    /// </summary>
    private static Dictionary<string, PrepareData> CreateMap()
    {
        Dictionary<string, PrepareData> map = new Dictionary<string, PrepareData>();
        for (int i = 0; i < BuildingTypes.Length; i++)
            map.Add(BuildingTypes[i], PrepareLevels);
        return map;
    }

    /// <summary>
    /// The levels of the building's type from 1 to the highest: level, power, and the benefits
    /// its rows mark for display.
    /// </summary>
    private static void PrepareLevels(ref string[] header, ref List<string[]> elements, BuildingInfo info)
    {
        // The columns come from the given info row only; benefits that other levels mark for
        // display but this row does not are left out.
        List<string> benefitIds = new List<string>();
        AddBenefit(benefitIds, info.Benefit_ID_1, info.Benefit_Display_1);
        AddBenefit(benefitIds, info.Benefit_ID_2, info.Benefit_Display_2);
        AddBenefit(benefitIds, info.Benefit_ID_3, info.Benefit_Display_3);
        AddBenefit(benefitIds, info.Benefit_ID_4, info.Benefit_Display_4);

        List<string> columns = new List<string> { Utils.XLAT("id_level"), Utils.XLAT("id_power") };
        for (int i = 0; i < benefitIds.Count; i++)
        {
            // int.Parse throws if a benefit id is not numeric; when no property is found, the raw
            // id is used as the column title.
            PropertyDefinition property = ConfigManager.inst.DB_Properties[int.Parse(benefitIds[i])];
            columns.Add(property != null ? property.Name : benefitIds[i]);
        }
        header = columns.ToArray();

        elements = new List<string[]>();
        int maxLevel = ConfigManager.inst.DB_Building.GetMaxLevelByType(info.Type);
        for (int level = 1; level <= maxLevel; level++)
        {
            BuildingInfo row = ConfigManager.inst.DB_Building.GetData(info.Type, level);
            // Levels that have no row are skipped, so the grid can have fewer rows than maxLevel.
            if (row == null)
                continue;
            List<string> cells = new List<string> { level.ToString(), Utils.FormatThousands(row.Power.ToString()) };
            for (int i = 0; i < benefitIds.Count; i++)
                cells.Add(FormatBenefit(row, benefitIds[i]));
            elements.Add(cells.ToArray());
        }
    }

    private static void AddBenefit(List<string> benefitIds, string benefitId, bool display)
    {
        // Keeps the first occurrence of each id, so columns follow slot order from 1 to 4.
        if (display && !string.IsNullOrEmpty(benefitId) && !benefitIds.Contains(benefitId))
            benefitIds.Add(benefitId);
    }

    private static string FormatBenefit(BuildingInfo row, string benefitId)
    {
        // Finds the slot in this level's row that holds the id, because the slot can differ
        // between levels. For example, if id "12" is slot 1 at level 1 but slot 2 at level 5, then
        // level 5 reads Benefit_Value_2. If no slot matches, the value is 0.
        double value = row.Benefit_ID_1 == benefitId ? row.Benefit_Value_1
            : row.Benefit_ID_2 == benefitId ? row.Benefit_Value_2
            : row.Benefit_ID_3 == benefitId ? row.Benefit_Value_3
            : row.Benefit_ID_4 == benefitId ? row.Benefit_Value_4 : 0;
        PropertyDefinition property = ConfigManager.inst.DB_Properties[int.Parse(benefitId)];
        // Without a property definition, the plain number is shown.
        return property != null ? property.ConvertToDisplayString(value, false) : value.ToString();
    }
}
