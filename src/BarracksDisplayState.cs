/// <summary>
/// Two barracks display states, ZERO and ONE, with values 0 and 1.
/// </summary>
public enum BarracksDisplayState
{
	ZERO,
	ONE
}
