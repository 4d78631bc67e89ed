/// <summary>
/// DragonKnight gender values; Unknown is -1, so Female is 0 and Male is 1.
/// </summary>
public enum DragonKnightGender
{
    Unknown = -1,
    Female,
    Male
}
