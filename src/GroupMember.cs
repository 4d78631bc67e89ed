/// <summary>
/// A member belongs to at most one Group at a time. SetGroup leaves the old group before joining
/// the new one, and null just leaves. Send broadcasts only while the member is still listed in its
/// group. Receive forwards every broadcast, including its own, to OnReceived.
/// </summary>
public class GroupMember
{
    private Group m_Group;

    public event OnGroupMemberReceived OnReceived;

    public void SetGroup(Group group)
    {
        if (m_Group != null)
        {
            m_Group.RemoveMember(this);
        }
        m_Group = group;
        if (m_Group != null)
        {
            m_Group.AddMember(this);
        }
    }

    public void Send(object data)
    {
        if (m_Group != null && m_Group.ContainsMember(this))
        {
            m_Group.Broadcast(this, data);
        }
    }

    public void Receive(GroupMember sender, object data)
    {
        if (OnReceived != null)
        {
            OnReceived(sender, data);
        }
    }
}
