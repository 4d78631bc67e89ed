/// <summary>
/// What a watchtower entry watches: a march coming at the player, or a rally being gathered
/// against the player.
/// </summary>
public enum WatchType
{
    March,
    Rally,
}
