/// <summary>
/// Hero gender values: Female is 0 and Male is 1.
/// </summary>
public enum HeroGender
{
	Female,
	Male
}
