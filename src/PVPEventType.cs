/// <summary>
/// PVP animation events: Idle, Attack, Death, valued 0 to 2.
/// </summary>
public enum PVPEventType
{
	Idle,
	Attack,
	Death
}
