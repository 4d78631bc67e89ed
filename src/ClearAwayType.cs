/// <summary>
/// Where a city that was moved away while the player was gone has to be placed on the next start
/// (CityData.clearAway, when CityData.triggerClearAway is set).
/// </summary>
public enum ClearAwayType
{
    None = 0,
    InKingdom = 1,
    FirstEnterPit = 2,
    BackToArea = 3,
    BackToPit = 4,
}
