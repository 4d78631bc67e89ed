/// <summary>
/// Relation of a unit to the player: Self, Ally or Enemy.
/// </summary>
public enum Faction
{
	Self,
	Ally,
	Enemy
}
