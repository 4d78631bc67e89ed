/*
 * Builds a single editable quad mesh from four serialized vertices. Update runs in edit mode too:
 * each frame it copies positions, colours and offset UVs into a mesh and hands it to the
 * MeshFilter, adding the filter and renderer if they are missing.
 */
using UnityEngine;
using System;

[Serializable]
public struct Vertex
{
    public Vector3 position;
    public Color color;
    public Vector2 uv;

    public Vertex(Vector3 position, Color color, Vector2 uv)
    {
        this.position = position;
        this.color = color;
        this.uv = uv;
    }
}

[ExecuteInEditMode]
public class Quad : MonoBehaviour 
{
    /// <summary>
    /// The defaults form a 2×2 square centred on the origin with UVs from 0 to 1, ordered
    /// bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    public Vertex v0 = new Vertex(new Vector3(-1.0f, -1.0f, 0.0f), Color.white, new Vector2(0.0f, 0.0f));
    public Vertex v1 = new Vertex(new Vector3(-1.0f, 1.0f, 0.0f), Color.white, new Vector2(0.0f, 1.0f));
    public Vertex v2 = new Vertex(new Vector3(1.0f, 1.0f, 0.0f), Color.white, new Vector2(1.0f, 1.0f));
    public Vertex v3 = new Vertex(new Vector3( 1.0f, -1.0f, 0.0f), Color.white, new Vector2(1.0f, 0.0f));
    public Vector2 UVOffset = Vector2.zero;

    private Mesh m_Mesh;
    private MeshFilter m_MeshFilter;
    private MeshRenderer m_MeshRenderer;

    private Vector3[] m_Points = new Vector3[4];
    private Color[] m_Colors = new Color[4];
    private Vector2[] m_UVs = new Vector2[4];
    private int[] m_Indices = new int[6];

    private void Start() 
    {
        // Two triangles, 0-1-3 and 3-1-2, share the 1-3 diagonal and cover the quad.
        m_Indices[0] = 0;
        m_Indices[1] = 1;
        m_Indices[2] = 3;
        m_Indices[3] = 3;
        m_Indices[4] = 1;
        m_Indices[5] = 2;
    }

    private void Update() 
    {
        InitOnce();

        m_Points[0] = v0.position;
        m_Colors[0] = v0.color;
        // UVOffset shifts every corner equally: an offset of (0.5, 0) moves v0's UV from (0, 0) to
        // (0.5, 0).
        m_UVs[0] = v0.uv + UVOffset;
        m_Points[1] = v1.position;
        m_Colors[1] = v1.color;
        m_UVs[1] = v1.uv + UVOffset;
        m_Points[2] = v2.position;
        m_Colors[2] = v2.color;
        m_UVs[2] = v2.uv + UVOffset;
        m_Points[3] = v3.position;
        m_Colors[3] = v3.color;
        m_UVs[3] = v3.uv + UVOffset;

        // Clearing first drops the previous triangles, so the new vertex arrays are not checked
        // against stale indices.
        m_Mesh.Clear();
        m_Mesh.vertices = m_Points;
        m_Mesh.colors = m_Colors;
        m_Mesh.uv = m_UVs;
        m_Mesh.triangles = m_Indices;

        m_MeshFilter.mesh = m_Mesh;
    }

    private void InitOnce()
    {
        // The mesh is created once and reused; the filter and renderer are looked up again on
        // every call.
        if (m_Mesh == null)
        {
            m_Mesh = new Mesh();
        }

        m_MeshFilter = GetComponent<MeshFilter>();
        if (m_MeshFilter == null)
        {
            m_MeshFilter = gameObject.AddComponent<MeshFilter>();
        }

        m_MeshRenderer = GetComponent<MeshRenderer>();
        if (m_MeshRenderer == null)
        {
            m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

    }
}
