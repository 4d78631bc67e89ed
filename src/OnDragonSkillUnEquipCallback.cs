/// <summary>
/// Notification that carries the ID of the dragon skill that was unequipped.
/// </summary>
public delegate void OnDragonSkillUnEquipCallback (int skill_id);
