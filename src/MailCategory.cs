/// <summary>
/// Mail folder categories, from Message through Mod, valued 0 to 6.
/// </summary>
public enum MailCategory
{
	Message,
	BattleReport,
	Alliance,
	System,
	Report,
	Favorite,
	Mod
}
