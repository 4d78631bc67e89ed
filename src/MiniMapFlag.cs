/// <summary>
/// Minimap marker kinds: yourself, leader, member, or fortress.
/// </summary>
public enum MiniMapFlag
{
	Yourself,
	Leader,
	Member,
	Fortress
}
