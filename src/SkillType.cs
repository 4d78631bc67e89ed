/// <summary>
/// The kind of a dragon knight talent (DragonKnightTalentInfo.type): type 0 talents give benefits,
/// active skills are played in battle from the skill bar.
/// </summary>
public enum SkillType
{
    ACTIVE_SKILL = 1,
}
