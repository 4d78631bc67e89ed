/// <summary>
/// PVP map interaction modes: normal, teleport, turret, multiple-target spell, or single-target
/// spell.
/// </summary>
public enum PVPMapMode
{
	Normal,
	Teleport,
	Turret,
	MultipleSpell,
	SingleSpell
}
