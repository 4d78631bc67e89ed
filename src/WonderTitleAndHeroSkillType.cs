/// <summary>
/// Whether a kingdom title (or hero skill) helps or hurts its holder, as the title config's type
/// number gives it.
/// </summary>
public enum WonderTitleAndHeroSkillType
{
    Positive = 0,
    Negative = 1,
}
