/// <summary>
/// Where a barracks benefit comes from: hero skill, research, building, or others.
/// </summary>
public enum BarracksBennifitSource
{
	HERO_SKILL,
	RESEARCH,
	BUILDING,
	OTHERS
}
