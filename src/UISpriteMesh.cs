/*
 * Renders a sprite from a UIAtlas as a flat mesh, either as one quad or as a nine-slice grid whose
 * borders keep their pixel size. The setters record changes in m_Changed, and the atlas and
 * sprite-name setters also re-resolve m_SpriteData. Each LateUpdate, in edit mode too, calls
 * UpdateMesh, which runs Fill only when the flag is set. Fill makes sure the MeshFilter,
 * MeshRenderer and Mesh exist, turns the sprite's pixel rectangles into normalized UVs, and builds
 * fresh arrays in SlicedFill or SimpleFill. Both end in GenerateMesh, which loads the arrays into
 * the shared Mesh and applies the atlas material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UISpriteMesh : MonoBehaviour
{
	/// <summary>
	/// The sliced mesh is a 4×4 vertex grid whose nine cells take two triangles each, so 9 × 2 × 3
	/// = 54 indices; the simple mesh is one quad of 4 vertices and 2 × 3 = 6 indices.
	/// </summary>
	const int SLICED_VERTEX_COUNT = 16;
	const int SLICED_INDEX_COUNT = 54;
	const int SIMPLE_VERTEX_COUNT = 4;
	const int SIMPLE_INDEX_COUNT = 6;
	
	[HideInInspector][SerializeField] private UIAtlas m_Atlas;
	[HideInInspector][SerializeField] private string m_SpriteName = string.Empty;

	[SerializeField][HideInInspector] private int m_Width = 100;
	[SerializeField][HideInInspector] private int m_Height = 100;
	[HideInInspector][SerializeField] private Color m_Color = Color.white;
	[SerializeField][HideInInspector] private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
	[HideInInspector][SerializeField] private FillType m_FillType;
	
	/// <summary>
	/// Sprite entry looked up from m_Atlas by m_SpriteName in UpdateSpriteData; it is null when no
	/// atlas is set, and then Fill builds nothing.
	/// </summary>
	private UISpriteData m_SpriteData;
	
	/// <summary>
	/// UV rectangles in 0–1 texture space written by GenerateUVs: the outer one covers the whole
	/// sprite, and the inner one is the outer shrunk by the sprite's border, marking where the
	/// stretchable centre of a sliced mesh begins.
	/// </summary>
	private Rect m_InnerUV = new Rect();
	private Rect m_OuterUV = new Rect();

	private Vector3[] m_Vertices;
	private Vector2[] m_UVs;
	private Color[] m_Colors;
	private int[] m_Indices;
	private Mesh m_Mesh;
	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;

	/// <summary>
	/// Set by the setters and by Start, consumed by UpdateMesh, so the mesh is rebuilt at most once
	/// per frame however many properties change.
	/// </summary>
	private bool m_Changed;
	
	/// <summary>
	/// Unity restores the serialized atlas and sprite name without passing through the setters, so
	/// the lookup is repeated here and the flag forces the first build.
	/// </summary>
	void Start()
	{
		UpdateSpriteData();
		m_Changed = true;
	}
	
	/// <summary>
	/// Runs on every Fill: it reuses or adds the MeshFilter and MeshRenderer, and creates the Mesh
	/// only the first time, after which the same instance is cleared and refilled.
	/// </summary>
	void InitOnce()
	{
		m_MeshFilter = GetComponent<MeshFilter>();
		if(m_MeshFilter == null)
		{
			m_MeshFilter = this.gameObject.AddComponent<MeshFilter>();
		}
		
		m_MeshRenderer = GetComponent<MeshRenderer>();
		if(m_MeshRenderer == null)
		{
			m_MeshRenderer = this.gameObject.AddComponent<MeshRenderer>();
		}
		if(m_Mesh == null)
		{
			m_Mesh = new Mesh();
			m_Mesh.name = "Mesh";
		}
	}
	
	/// <summary>
	/// Like the other setters, this marks the mesh dirty only when the value differs, so assigning
	/// the same value every frame causes no rebuild.
	/// </summary>
	public FillType fillType
	{
		get{return m_FillType;}
		set
		{
			if(m_FillType != value)
			{
				m_FillType = value;
				m_Changed = true;
			}
		}
	}
	
	public Vector2 pivot
	{
		get{return m_pivot;}
		set
		{
			if(m_pivot != value)
			{
				m_pivot = value;
				m_Changed = true;
			}
		}
	}
	
	public int width
	{
		get{return m_Width;}
		set
		{
			if(m_Width != value)
			{
				m_Width = value;
				m_Changed = true;
			}
		}
	}
	
	public int height
	{
		get{return m_Height;}
		set
		{
			if(m_Height != value)
			{
				m_Height = value;
				m_Changed = true;
			}
		}
	}
	
	public Color color
	{
		get{return m_Color;}
		set
		{
			if(m_Color != value)
			{
				m_Color = value;
				m_Changed = true;
			}
		}
	}
	
	/// <summary>
	/// Changing the atlas or the sprite name also re-resolves m_SpriteData at once, so GetBorder,
	/// GetPadding and GetTextureRect reflect the new sprite before the next rebuild.
	/// </summary>
	public UIAtlas atlas 
	{ 
		get { return m_Atlas; }
		set
		{ 
			if (m_Atlas != value)	
			{
				m_Atlas = value; 
				m_Changed = true;
				UpdateSpriteData();
			}
		}
	}
	
	public string spriteName
	{
		get
		{
			return m_SpriteName;
		}
		set
		{
			if(m_SpriteName != value)
			{
				m_SpriteName = value;
				m_Changed = true;
				UpdateSpriteData();
			}
		}
	}
	
	void UpdateSpriteData()
	{
		if(m_Atlas)
		{
			m_SpriteData = m_Atlas.GetSprite(m_SpriteName);
		}
		else
		{
			m_SpriteData = null;
		}
	}
	
	public Material material 
	{
		get { if (m_Atlas != null) return m_Atlas.spriteMaterial; return null; }
	}

	public Texture GetTexture()
	{
		if (material!=null) return material.mainTexture;
		return null;
	}
	
	/// <summary>
	/// Packs the border as x = left, y = right, z = bottom, w = top; GetPadding uses the same
	/// order, and GenerateUVs, SlicedFill and Fill read the components by it. Zero when no sprite
	/// is resolved.
	/// </summary>
	public Vector4 GetBorder()
	{
		if(m_SpriteData != null)
		{
			return new Vector4(m_SpriteData.borderLeft, m_SpriteData.borderRight, m_SpriteData.borderBottom, m_SpriteData.borderTop);
		}
		return Vector4.zero;
	}
	
	public Vector4 GetPadding()
	{	
		if(m_SpriteData != null)
		{
			return new Vector4(m_SpriteData.paddingLeft, m_SpriteData.paddingRight, m_SpriteData.paddingBottom, m_SpriteData.paddingTop);
		}
		return Vector4.zero;
	}

	/// <summary>
	/// Converts the sprite rectangle, whose y is measured down from the top of the texture, into a
	/// bottom-origin pixel rect. For example, texture height 512, y 10 and height 32 give yMin 512
	/// − 10 − 32 = 470. Without a sprite or a texture the result is an all-zero rect.
	/// </summary>
	public Rect GetTextureRect()
	{
		Texture texture = GetTexture();
		if(m_SpriteData != null && texture != null)
		{
			return new Rect(m_SpriteData.x,
			                texture.height-m_SpriteData.y-m_SpriteData.height,
			                m_SpriteData.width,
			                m_SpriteData.height);
		}
		return new Rect();
	}
	
	/// <summary>
	/// Grows the texture rect outward by the padding on each side; a 32-pixel-wide sprite with left
	/// padding 2 and right padding 3 yields a 37-pixel-wide rect.
	/// </summary>
	public Rect GetPaddingRect()
	{
		Rect rect = GetTextureRect();
		Vector4 padding = GetPadding();
		rect.xMin -= padding.x;
		rect.xMax += padding.y;
		rect.yMin -= padding.z;
		rect.yMax += padding.w;
		return rect;
	}
	
	void GenerateMesh()
	{
		// Clearing first lets the vertex count switch between 16 and 4 without the old triangle
		// indices pointing past the end of the new vertex array; triangles are assigned after
		// vertices for the same reason.
		m_Mesh.Clear();
		m_Mesh.vertices = m_Vertices;
		m_Mesh.uv = m_UVs;
		m_Mesh.colors = m_Colors;
		m_Mesh.triangles = m_Indices;
		m_MeshFilter.mesh = m_Mesh;
		m_MeshRenderer.material = material;
	}
	
	void LateUpdate()
	{
		UpdateMesh();
	}

	/// <summary>
	/// The flag is cleared even when Fill returned early for a missing sprite, so nothing is
	/// retried until another property changes.
	/// </summary>
	public void UpdateMesh()
	{
		if(m_Changed)
		{
			Fill();
			m_Changed = false;
		}
	}
	
	void Fill()
	{
		if(m_SpriteData == null)
		{
			return;
		}
		
		InitOnce();
		// UVs are computed before either fill because both fills read m_OuterUV, and the sliced
		// fill also reads m_InnerUV.
		GenerateUVs();
		
		if(m_FillType == FillType.Sliced)
		{
			SlicedFill();
		}
		else if (m_FillType == FillType.Simple)
		{
			// Padding is in texture pixels, so it is scaled by how far the padded rect is
			// stretched to m_Width × m_Height. For example, a padded width of 40 and m_Width 100
			// give scaleX 2.5, so 4 pixels of left padding inset the quad by 10 units.
			Vector4 padding = GetPadding();
			
			Rect rect = GetPaddingRect();
			
			float scaleX = m_Width / rect.width;
			float scaleY = m_Height / rect.height;
			
			padding.x *= scaleX;
			padding.y *= scaleX;
			
			padding.z *= scaleY;
			padding.w *= scaleY;
			
			SimpleFill(padding);
		}
	}

	/// <summary>
	/// With no texture the previous UV rectangles are kept. For example, texture width 256, sprite
	/// xMin 64 and left border 8 give outer xMin 64/256 = 0.25 and inner xMin 72/256 = 0.28125.
	/// </summary>
	void GenerateUVs()
	{
		Texture texture = GetTexture();
		if (texture != null)
		{
			m_OuterUV = GetTextureRect();
			m_InnerUV = m_OuterUV;
			Vector4 padding = GetBorder ();
			m_InnerUV.xMin += padding.x;
			m_InnerUV.xMax -= padding.y;
			m_InnerUV.yMin += padding.z;
			m_InnerUV.yMax -= padding.w;
			
			float x = 1.0f / texture.width;
			float y = 1.0f / texture.height;
			
			m_OuterUV.xMin *= x;
			m_OuterUV.xMax *= x;
			m_OuterUV.yMin *= y;
			m_OuterUV.yMax *= y;
			
			m_InnerUV.xMin *= x;
			m_InnerUV.xMax *= x;
			m_InnerUV.yMin *= y;
			m_InnerUV.yMax *= y;
		}
		
	}

	/// <summary>
	/// Distance from the mesh's bottom-left corner to its local origin. With pivot (0.5, 0.5) and
	/// size 100 × 100 it is (50, 50), so the mesh spans −50 to 50 on both axes; pivot (0, 0) puts
	/// the origin at the bottom-left corner.
	/// </summary>
	public Vector2 OffsetForPivot
	{
		get{ return new Vector2(m_Width * m_pivot.x, m_Height * m_pivot.y); }
	}
	
	/// <summary>
	/// Borders are used directly as mesh units without scaling, so the corners keep their pixel
	/// size and only the middle row and column stretch. With no border at all it falls back to a
	/// plain quad with no inset.
	/// </summary>
	void SlicedFill ()
	{
		Vector4 padding = GetBorder ();
		if (padding.x == 0 && padding.y == 0 && padding.z == 0 && padding.w == 0)
		{
			SimpleFill(Vector4.zero);
			return;
		}
		
		m_Vertices = new Vector3 [SLICED_VERTEX_COUNT];
		m_Colors = new Color [SLICED_VERTEX_COUNT];
		m_UVs = new Vector2 [SLICED_VERTEX_COUNT];
		m_Indices = new int [SLICED_INDEX_COUNT];

		float halfWidth = 0.5f * m_Width;
		float halfHeight = 0.5f * m_Height;
		
		Vector2 pivotOffset = OffsetForPivot;
		
		float left = -pivotOffset.x;
		float right = left + m_Width;
		float bottom = -pivotOffset.y;
		float top = bottom + m_Height;

		// Vertices form a grid in rows from top (0–3) to bottom (12–15) and columns from left to
		// right. For example, width 100, pivot 0.5 and left and right borders of 10 give columns
		// at −50, −40, 40 and 50.
		m_Vertices[0].Set(left, top, 0);
		m_Vertices[1].Set(left + padding.x, top, 0);
		m_Vertices[2].Set(right - padding.y, top, 0);
		m_Vertices[3].Set(right, top, 0);
		
		m_Vertices[4].Set(left, top - padding.w, 0);
		m_Vertices[5].Set(left + padding.x, top - padding.w, 0);
		m_Vertices[6].Set(right - padding.y, top - padding.w, 0);
		m_Vertices[7].Set(right, top - padding.w, 0);
		
		m_Vertices[8].Set(left, bottom + padding.z, 0);
		m_Vertices[9].Set(left + padding.x, bottom + padding.z, 0);
		m_Vertices[10].Set(right - padding.y, bottom + padding.z, 0);
		m_Vertices[11].Set(right, bottom + padding.z, 0);
		
		m_Vertices[12].Set(left, bottom, 0);
		m_Vertices[13].Set(left + padding.x, bottom, 0);
		m_Vertices[14].Set(right - padding.y, bottom, 0);
		m_Vertices[15].Set(right, bottom, 0);
		
		for(int i = 0; i < SLICED_VERTEX_COUNT; ++i)
		{
			m_Vertices[i] = m_Vertices[i];
		}
		
		m_Colors[0] = m_Color;
		m_Colors[1] = m_Color;
		m_Colors[2] = m_Color;
		m_Colors[3] = m_Color;
		m_Colors[4] = m_Color;
		m_Colors[5] = m_Color;
		m_Colors[6] = m_Color;
		m_Colors[7] = m_Color;
		m_Colors[8] = m_Color;
		m_Colors[9] = m_Color;
		m_Colors[10] = m_Color;
		m_Colors[11] = m_Color;
		m_Colors[12] = m_Color;
		m_Colors[13] = m_Color;
		m_Colors[14] = m_Color;
		m_Colors[15] = m_Color;
		
		// UVs follow the same grid, taking the outer rect for the edge rows and columns and the
		// inner rect for the border lines.
		m_UVs[0].Set(m_OuterUV.xMin, m_OuterUV.yMax);
		m_UVs[1].Set(m_InnerUV.xMin, m_OuterUV.yMax);
		m_UVs[2].Set(m_InnerUV.xMax, m_OuterUV.yMax);
		m_UVs[3].Set(m_OuterUV.xMax, m_OuterUV.yMax);
		
		m_UVs[4].Set(m_OuterUV.xMin, m_InnerUV.yMax);
		m_UVs[5].Set(m_InnerUV.xMin, m_InnerUV.yMax);
		m_UVs[6].Set(m_InnerUV.xMax, m_InnerUV.yMax);
		m_UVs[7].Set(m_OuterUV.xMax, m_InnerUV.yMax);
		
		m_UVs[8].Set(m_OuterUV.xMin, m_InnerUV.yMin);
		m_UVs[9].Set(m_InnerUV.xMin, m_InnerUV.yMin);
		m_UVs[10].Set(m_InnerUV.xMax, m_InnerUV.yMin);
		m_UVs[11].Set(m_OuterUV.xMax, m_InnerUV.yMin);
		
		m_UVs[12].Set(m_OuterUV.xMin, m_OuterUV.yMin);
		m_UVs[13].Set(m_InnerUV.xMin, m_OuterUV.yMin);
		m_UVs[14].Set(m_InnerUV.xMax, m_OuterUV.yMin);
		m_UVs[15].Set(m_OuterUV.xMax, m_OuterUV.yMin);
		
		// Each cell is two triangles built from its grid corners, e.g. the top-left cell is 4-1-0
		// and 4-5-1, wound the same way as the quad in SimpleFill.
		m_Indices[0] = 4; m_Indices[1] = 1; m_Indices[2] = 0; 
		m_Indices[3] = 4; m_Indices[4] = 5; m_Indices[5] = 1; 
		m_Indices[6] = 5; m_Indices[7] = 2; m_Indices[8] = 1; 
		m_Indices[9] = 5; m_Indices[10] = 6; m_Indices[11] = 2; 
		m_Indices[12] = 6; m_Indices[13] = 3; m_Indices[14] = 2; 
		m_Indices[15] =6; m_Indices[16] = 7; m_Indices[17] = 3; 
		
		m_Indices[18] = 8; m_Indices[19] = 5; m_Indices[20] = 4; 
		m_Indices[21] = 8; m_Indices[22] = 9; m_Indices[23] = 5; 
		m_Indices[24] = 9; m_Indices[25] = 6; m_Indices[26] = 5; 
		m_Indices[27] = 9; m_Indices[28] = 10; m_Indices[29] = 6; 
		m_Indices[30] = 10; m_Indices[31] = 7; m_Indices[32] = 6; 
		m_Indices[33] =10; m_Indices[34] = 11; m_Indices[35] = 7; 
		
		m_Indices[36] = 12; m_Indices[37] = 9; m_Indices[38] = 8; 
		m_Indices[39] = 12; m_Indices[40] = 13; m_Indices[41] = 9; 
		m_Indices[42] = 13; m_Indices[43] = 10; m_Indices[44] = 9; 
		m_Indices[45] = 13; m_Indices[46] = 14; m_Indices[47] = 10; 
		m_Indices[48] = 14; m_Indices[49] = 11; m_Indices[50] = 10; 
		m_Indices[51] = 14; m_Indices[52] = 15; m_Indices[53] = 11;
		
		GenerateMesh();
	}
	
	/// <summary>
	/// The padding, already in mesh units, insets the quad from the full width and height while the
	/// UVs still cover the whole sprite, leaving the padding as empty space around it.
	/// </summary>
	void SimpleFill (Vector4 padding)
	{
		m_Vertices = new Vector3 [SIMPLE_VERTEX_COUNT];
		m_Colors = new Color [SIMPLE_VERTEX_COUNT];
		m_UVs = new Vector2 [SIMPLE_VERTEX_COUNT];
		m_Indices = new int [SIMPLE_INDEX_COUNT];

		float halfWidth = 0.5f * m_Width;
		float halfHeight = 0.5f * m_Height;
		
		Vector2 pivotOffset = OffsetForPivot;
		
		float left = -pivotOffset.x;
		float right = left + m_Width;
		float bottom = -pivotOffset.y;
		float top = bottom + m_Height;

		// Corners run bottom-left, bottom-right, top-right, top-left, matching the UV order below
		// and the triangles 0-1-2 and 0-2-3.
		m_Vertices[0].Set(left + padding.x, bottom + padding.z, 0);
		m_Vertices[1].Set(right - padding.y, bottom + padding.z, 0);
		m_Vertices[2].Set(right - padding.y, top - padding.w, 0);
		m_Vertices[3].Set(left + padding.x, top - padding.w, 0);
		
		for(int i = 0; i < SIMPLE_VERTEX_COUNT; ++i)
		{
			m_Vertices[i] = m_Vertices[i];
		}
		
		m_Colors[0] = m_Color;
		m_Colors[1] = m_Color;
		m_Colors[2] = m_Color;
		m_Colors[3] = m_Color;

		m_UVs[0].Set(m_OuterUV.xMin, m_OuterUV.yMin);
		m_UVs[1].Set(m_OuterUV.xMax, m_OuterUV.yMin);
		m_UVs[2].Set(m_OuterUV.xMax, m_OuterUV.yMax);
		m_UVs[3].Set(m_OuterUV.xMin, m_OuterUV.yMax);
		
		m_Indices[0] = 0; m_Indices[1] = 1; m_Indices[2] = 2; 
		m_Indices[3] = 0; m_Indices[4] = 2; m_Indices[5] = 3; 
		
		GenerateMesh();
	}
	
	public static Vector3 Vector3Multiply(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}
	
	/// <summary>
	/// Simple stretches the whole sprite across the mesh; Sliced keeps the border regions at their
	/// pixel size.
	/// </summary>
	public enum FillType
	{
		Simple,
		Sliced
	}
}
