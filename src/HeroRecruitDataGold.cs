/// <summary>
/// The recruit a lucky draw comes from: one paid with gold (or a hero card item), which offers
/// no free draw.
/// </summary>
public class HeroRecruitDataGold
{
}
