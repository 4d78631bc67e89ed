/// <summary>
/// Notification that carries the ID of the dragon skill that was equipped.
/// </summary>
public delegate void OnDragonSkillEquipCallback (int skill_id);
