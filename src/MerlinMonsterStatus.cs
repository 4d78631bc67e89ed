/// <summary>
/// Merlin monster states: attackable, defeated, or locked.
/// </summary>
public enum MerlinMonsterStatus
{
	can_attack,
	defeated,
	locked
}
