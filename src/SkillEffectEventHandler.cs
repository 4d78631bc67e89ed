/// <summary>
/// Told what a skill effect player does: starts, ends, or its source's action ends.
/// </summary>
public delegate void SkillEffectEventHandler(SkillEffectEvent.Type type, object param);
