/// <summary>
/// A level of the dragon knight (a row of dragon_knight_level.json): the total experience that
/// reaches it and the base dungeon stamina at it.
/// </summary>
public class DragonKnightLevelInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "level")]
    public int level;

    /// <summary>
    /// Experience gathered from level 1 up to this level.
    /// </summary>
    [Config(Name = "total_experience")]
    public long totalExperience;

    /// <summary>
    /// Base value of the dungeon stamina, before the player's benefits.
    /// </summary>
    [Config(Name = "dungeon_stamina")]
    public int dungeonStamina;
}
