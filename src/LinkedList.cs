/// <summary>
/// Doubly linked list whose entries are the nodes themselves (classes deriving from Node), kept
/// round a sentinel: GetFirst() is the first node and GetEnd() the sentinel, so a walk runs
/// node = GetFirst(); node != GetEnd(); node = node.m_Next. A node is in one list at a time.
/// </summary>
public class LinkedList
{
    public class Node
    {
        public Node m_Prev;
        public Node m_Next;
    }

    private readonly Node m_End = new Node();

    public LinkedList()
    {
        m_End.m_Prev = m_End;
        m_End.m_Next = m_End;
    }

    public bool IsEmpty()
    {
        return m_End.m_Next == m_End;
    }

    public Node GetFirst()
    {
        return m_End.m_Next;
    }

    public Node GetEnd()
    {
        return m_End;
    }

    public void PushFront(Node node)
    {
        InsertAfter(m_End, node);
    }

    public void PushBack(Node node)
    {
        InsertAfter(m_End.m_Prev, node);
    }

    /// <summary>
    /// The first node, taken off the list; null when empty.
    /// </summary>
    public Node PopFront()
    {
        if (IsEmpty())
        {
            return null;
        }
        Node node = m_End.m_Next;
        Remove(node);
        return node;
    }

    /// <summary>
    /// The last node, taken off the list; null when empty.
    /// </summary>
    public Node PopBack()
    {
        if (IsEmpty())
        {
            return null;
        }
        Node node = m_End.m_Prev;
        Remove(node);
        return node;
    }

    public void Remove(Node node)
    {
        if (node == null || node == m_End || node.m_Next == null)
        {
            return;
        }
        node.m_Prev.m_Next = node.m_Next;
        node.m_Next.m_Prev = node.m_Prev;
        node.m_Prev = null;
        node.m_Next = null;
    }

    static void InsertAfter(Node at, Node node)
    {
        node.m_Prev = at;
        node.m_Next = at.m_Next;
        at.m_Next.m_Prev = node;
        at.m_Next = node;
    }
}
