using System.Collections;

/// <summary>
/// The "Costs" column of a config row: what a recruit or an upgrade costs ({"silver": amount}).
/// </summary>
public class Costs : ICustomParse
{
    public int silver;

    public void Parse(object content)
    {
        Hashtable table = content as Hashtable;
        if (table == null)
            return;
        DB.DatabaseTools.UpdateData(table, "silver", ref silver);
    }

    /// <summary>
    /// True when the player's city holds the silver.
    /// </summary>
    public bool IsSilverEnough()
    {
        DB.CityData city = PlayerData.inst.playerCityData;
        return city != null && city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER) >= silver;
    }
}
