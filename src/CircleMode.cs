/// <summary>
/// Circle mode choices: Tile is 0 and Troop is 1.
/// </summary>
public enum CircleMode
{
	Tile,
	Troop
}
