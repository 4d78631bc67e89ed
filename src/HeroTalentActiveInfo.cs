/// <summary>
/// DiceHero talent skill definition
/// </summary>
public class HeroTalentActiveInfo
{
    public int internalId;
    [Config(Name = "id")]
    public string ID;

    /// <summary>
    /// 英雄对应的天赋技能ID.
    /// </summary>
    [Config(Name = "skill_id")]
    public int skillId;

    /// <summary>
    /// 对应的槽位ID
    /// </summary>
    [Config(Name = "active_slot_id")]
    public int activeSlotId;

    /// <summary>
    /// Used alongside the slot id when more than one talent applies to the same slot.
    /// </summary>
    [Config(Name = "priority")]
    public int priority;

    [Config(Name = "description")]
    public string description;
}
