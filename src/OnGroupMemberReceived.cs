/// <summary>
/// Delivers a group member together with an untyped data payload.
/// </summary>
public delegate void OnGroupMemberReceived(GroupMember sender, object data);
