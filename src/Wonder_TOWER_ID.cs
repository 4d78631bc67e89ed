/// <summary>
/// The four towers around a throne, by the tower id the server gives them (a tower tile's
/// resource id).
/// </summary>
public enum Wonder_TOWER_ID
{
    THUNDER = 1,
    FIRE = 2,
    ICE = 3,
    FLAME = 4,
}
