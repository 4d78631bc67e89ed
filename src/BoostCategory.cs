/// <summary>
/// Boost groupings: battle, economy, general, alliancetemple, with none as the last value.
/// </summary>
public enum BoostCategory
{
	battle,
	economy,
	general,
	alliancetemple,
	none
}
