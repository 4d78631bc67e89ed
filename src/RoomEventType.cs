/// <summary>
/// Kinds of room event, from EmptyEvent at 0 to ArenaEvent at 5.
/// </summary>
public enum RoomEventType
{
	EmptyEvent,
	BattleEvent,
	OpenChestEvent,
	BuffEvent,
	PVPEvent,
	ArenaEvent
}
