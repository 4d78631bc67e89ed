/// <summary>
/// Where metadata lives: in memory, on disk, or in the map.
/// </summary>
public enum MetaDataLocation
{
	mem,
	disk,
	map
}
