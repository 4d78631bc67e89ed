using UnityEngine;

/// <summary>
/// One diamond cell of a spell's target area. The cells on the rim of the area show the edges of
/// the area's outline: a cell at a corner shows the two edges meeting there, a cell along a side
/// shows that side's edge, an inner cell shows none.
/// </summary>
public class SpellGrid : MonoBehaviour
{
    public enum Position
    {
        Inner,
        TopCorner,
        BottomCorner,
        LeftCorner,
        RightCorner,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }

    public GameObject m_EdgeTopLeft;
    public GameObject m_EdgeTopRight;
    public GameObject m_EdgeBottomLeft;
    public GameObject m_EdgeBottomRight;

    public void setPosition(Position position)
    {
        bool topLeft = position == Position.TopLeft || position == Position.TopCorner || position == Position.LeftCorner;
        bool topRight = position == Position.TopRight || position == Position.TopCorner || position == Position.RightCorner;
        bool bottomLeft = position == Position.BottomLeft || position == Position.BottomCorner || position == Position.LeftCorner;
        bool bottomRight = position == Position.BottomRight || position == Position.BottomCorner || position == Position.RightCorner;
        SetEdge(m_EdgeTopLeft, topLeft);
        SetEdge(m_EdgeTopRight, topRight);
        SetEdge(m_EdgeBottomLeft, bottomLeft);
        SetEdge(m_EdgeBottomRight, bottomRight);
    }

    private static void SetEdge(GameObject edge, bool visible)
    {
        if (edge != null)
        {
            edge.SetActive(visible);
        }
    }
}
