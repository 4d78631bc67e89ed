/// <summary>
/// Hide modes: none, alpha, move, or all, valued 0 through 3.
/// </summary>
public enum HideMode
{
	none,
	alpha,
	move,
	all
}
