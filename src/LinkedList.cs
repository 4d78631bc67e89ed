/// <summary>
/// An intrusive doubly linked list: the items derive from LinkedList.Node and carry their own
/// links, so moving an item (Remove, then PushFront) allocates nothing. A sentinel closes the
/// ring: iterate from GetFirst() while the node is not GetEnd(), following m_Next.
/// </summary>
public class LinkedList
{
    public class Node
    {
        public Node m_Prev;
        public Node m_Next;
    }

    private readonly Node m_Sentinel = new Node();

    public LinkedList()
    {
        m_Sentinel.m_Prev = m_Sentinel;
        m_Sentinel.m_Next = m_Sentinel;
    }

    public bool IsEmpty()
    {
        return m_Sentinel.m_Next == m_Sentinel;
    }

    public Node GetFirst()
    {
        return m_Sentinel.m_Next;
    }

    public Node GetEnd()
    {
        return m_Sentinel;
    }

    public void PushFront(Node node)
    {
        InsertAfter(m_Sentinel, node);
    }

    public void PushBack(Node node)
    {
        InsertAfter(m_Sentinel.m_Prev, node);
    }

    public Node PopFront()
    {
        if (IsEmpty())
            return null;
        Node node = m_Sentinel.m_Next;
        Remove(node);
        return node;
    }

    public Node PopBack()
    {
        if (IsEmpty())
            return null;
        Node node = m_Sentinel.m_Prev;
        Remove(node);
        return node;
    }

    /// <summary>
    /// Unlinks the node from the list it is in; a node in no list is left as it is.
    /// </summary>
    public void Remove(Node node)
    {
        if (node == null || node == m_Sentinel || node.m_Prev == null || node.m_Next == null)
            return;
        node.m_Prev.m_Next = node.m_Next;
        node.m_Next.m_Prev = node.m_Prev;
        node.m_Prev = null;
        node.m_Next = null;
    }

    private void InsertAfter(Node prev, Node node)
    {
        if (node == null)
            return;
        Remove(node);
        node.m_Prev = prev;
        node.m_Next = prev.m_Next;
        prev.m_Next.m_Prev = node;
        prev.m_Next = node;
    }
}
