/// <summary>
/// Why the map's teleport highlight is open: moving the player's city one of several ways, moving
/// it into or out of the pit, or placing an alliance building or a world boss.
/// </summary>
public enum TeleportMode
{
    ADVANCE_TELEPORT,
    ALLIANCE_TELEPORT,
    FORTRESS_TELEPORT,
    BEGINNER_TELEPORT,
    WORLD_TELEPORT,
    KINGDOM_TELEPORT_BACK,
    ADVANCE_PIT_TELEPORT,
    ENTER_PIT_TELEPORT,
    LEAVE_PIT_TELEPORT,
    PLACE_FORTRESS,
    PLACE_WAREHOUSE,
    PLACE_FARM,
    PLACE_SAWMILL,
    PLACE_MINE,
    PLACE_HOUSE,
    PLACE_PORTAL,
    PLACE_HOSPITAL,
    PLACE_DRAGON_ALTAR,
    PLACE_WORLD_BOSS,
}
