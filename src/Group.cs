/*
 * A broadcast group: a member is listed at most once, and Broadcast hands the sender and payload
 * to every member, the sender included.
 */
using System.Collections.Generic;

public class Group
{
    private List<GroupMember> m_GroupMembers = new List<GroupMember>();

    public void Broadcast(GroupMember sender, object data)
    {
        // Copying to an array lets a receiver join or leave the group during the broadcast without
        // breaking the loop; such changes apply from the next broadcast.
        GroupMember[] members = m_GroupMembers.ToArray();
        for (int i = 0, imax = members.Length; i < imax; i++)
        {
            GroupMember groupMember = members[i];
            groupMember.Receive(sender, data);
        }
    }

    public bool ContainsMember(GroupMember member)
    {
        return m_GroupMembers.Contains(member);
    }

    public void AddMember(GroupMember member)
    {
        // A member already in the list is not added again, so it receives each broadcast exactly
        // once.
        if (!ContainsMember(member))
        {
            m_GroupMembers.Add(member);
        }
    }

    public void RemoveMember(GroupMember member)
    {
        m_GroupMembers.Remove(member);
    }

    public void ClearMembers()
    {
        m_GroupMembers.Clear();
    }
}
