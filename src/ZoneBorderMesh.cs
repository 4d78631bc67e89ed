using UnityEngine;
using DB;

/// <summary>
/// Draws the outline of a fortress zone on the map as a band of quads along the four edges of
/// the zone's diamond. Vertices are in map pixels, the space of the map's fortress layer.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class ZoneBorderMesh : MonoBehaviour
{
    /// <summary>
    /// The width of the band, in map pixels.
    /// </summary>
    public float m_LineWidth = 8f;

    private Mesh m_Mesh;
    private Color m_Color = Color.white;

    public void BuildMesh(ZoneBorderData borderData)
    {
        if (borderData == null)
        {
            return;
        }
        // The zone reaches Radius tiles along each diagonal axis; its outer corners lie half a tile
        // further, which is 2 * Radius + 1 quarter-tile steps along x or y.
        int reach = 2 * borderData.Radius + 1;
        Coordinate center = borderData.Location;
        Vector3[] corners = new Vector3[]
        {
            PVPMapData.MapData.ConvertTileKXYToPixelPosition(new Coordinate(center.K, center.X, center.Y - reach)),
            PVPMapData.MapData.ConvertTileKXYToPixelPosition(new Coordinate(center.K, center.X + reach, center.Y)),
            PVPMapData.MapData.ConvertTileKXYToPixelPosition(new Coordinate(center.K, center.X, center.Y + reach)),
            PVPMapData.MapData.ConvertTileKXYToPixelPosition(new Coordinate(center.K, center.X - reach, center.Y)),
        };
        Vector3 middle = (corners[0] + corners[1] + corners[2] + corners[3]) * 0.25f;

        // Each corner gets an outer vertex and one moved toward the middle by the line width.
        Vector3[] vertices = new Vector3[8];
        Color[] colors = new Color[8];
        for (int i = 0; i < 4; i++)
        {
            Vector3 inward = (middle - corners[i]).normalized * m_LineWidth;
            vertices[i * 2] = corners[i];
            vertices[i * 2 + 1] = corners[i] + inward;
            colors[i * 2] = m_Color;
            colors[i * 2 + 1] = m_Color;
        }
        int[] triangles = new int[24];
        for (int i = 0; i < 4; i++)
        {
            int outerA = i * 2;
            int innerA = i * 2 + 1;
            int outerB = ((i + 1) % 4) * 2;
            int innerB = outerB + 1;
            triangles[i * 6] = outerA;
            triangles[i * 6 + 1] = outerB;
            triangles[i * 6 + 2] = innerA;
            triangles[i * 6 + 3] = innerA;
            triangles[i * 6 + 4] = outerB;
            triangles[i * 6 + 5] = innerB;
        }

        if (m_Mesh == null)
        {
            m_Mesh = new Mesh();
            m_Mesh.name = "ZoneBorder";
            GetComponent<MeshFilter>().mesh = m_Mesh;
        }
        m_Mesh.Clear();
        m_Mesh.vertices = vertices;
        m_Mesh.colors = colors;
        m_Mesh.triangles = triangles;
        m_Mesh.RecalculateBounds();
    }

    public void SetColor(Color color)
    {
        m_Color = color;
        if (m_Mesh == null)
        {
            return;
        }
        Color[] colors = m_Mesh.colors;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
        }
        m_Mesh.colors = colors;
    }
}
