/// <summary>
/// Constant achievement and leaderboard identifier strings, grouped by kind, for Google Play Games
/// calls.
/// </summary>
public static class GooglePlayGameConstant
{
    // Achievements
    public const string achievement_land_of_plenty_ = "ACHIEVEMENT_ID_PLACEHOLDER";

    // Leaderboards
    public const string leaderboard_alliance_power = "LEADERBOARD_ID_PLACEHOLDER_1";
    public const string leaderboard_alliance_kiis = "LEADERBOARD_ID_PLACEHOLDER_2";
}
