/// <summary>
/// Game locations; LOADING is -1, so CITY is 0 through DRAGON_KNIGHT at 4.
/// </summary>
public enum GAME_LOCATION
{
	LOADING = -1,
	CITY,
	KINGDOM,
	WORLD,
	MINI_MAP,
	DRAGON_KNIGHT
}
