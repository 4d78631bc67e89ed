/// <summary>
/// Four chat zones; ZONE_COUNT equals 4, and ZONE_MINIMUM shares value 0 with ZONE_KINGDOM.
/// </summary>
public enum ChatZone
{
	ZONE_KINGDOM,
	ZONE_ALLIANCE,
	ZONE_PRIVATE,
	ZONE_SYSTEM,
	ZONE_COUNT,
	ZONE_MINIMUM = 0
}
