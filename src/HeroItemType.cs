/// <summary>
/// Hero equipment slots numbered from 1 (ARMOR) to 6 (RING); COUNT is 7.
/// </summary>
public enum HeroItemType
{
	ARMOR = 1,
	GREAVES,
	HELMET,
	WEAPON,
	NECKLACE,
	RING,
	COUNT
}
