/// <summary>
/// Values the client shares with the server.
/// </summary>
public static class Constants
{
    /// <summary>
    /// The kinds of notifications the player can switch on and off (the "type" of a notification
    /// config row; the server keeps the settings of types 1 to 10).
    /// </summary>
    public enum NotificationType
    {
        ALLIANCE = 1,
        MAIL = 2,
        TRAIN = 3,
        TROOP = 4,
        MISC = 5,
        ALLIANCE_CHAT = 6,
        GVE = 7,
        AUCTION = 8,
        WORLD_AUCTION = 9,
    }
}
