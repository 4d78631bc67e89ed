/*
 * Builds a flat frame mesh between an inner rectangle of half-size _rectSize and an outer one
 * expanded by _offset, then scrolls its texture vertically every frame. The component runs in edit
 * mode too, and _dirty is serialized, so ticking it in the inspector rebuilds the mesh on the next
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PitMiniMapBorder : MonoBehaviour 
{
	[SerializeField]
	private Vector2 _rectSize;
	[SerializeField]
	private float _offset;
	[SerializeField]
	private Material _material;

	private Mesh _mesh;
	private Renderer _renderer;

	[SerializeField]
	private float _worldToUv = 1f;

	[SerializeField]
	private bool 	_dirty = true;
	[SerializeField]
	private float 	_speed = 1f;
	private Vector2 _uvCache = Vector2.zero;

	void Start()
	{
		_renderer = GetComponent<Renderer> ();
		_renderer.material = _material;
		RegenerateMesh ();
	}

	/// <summary>
	/// Vertices 0–3 are the outer corners and 4–7 the inner corners, each in top-left, top-right,
	/// bottom-right, bottom-left order.
	/// </summary>
	void RegenerateMesh()
	{
		List<Vector2> uv1 = new List<Vector2> ();
		// V is 1 on the outer corners and 0 on the inner ones, so it runs across the band's width;
		// U alternates between 0 and _worldToUv along each side.
		uv1.Add (new Vector2 (0, 1));
		uv1.Add (new Vector2 (1f * _worldToUv, 1)); // w
		uv1.Add (new Vector2 (0, 1));
		uv1.Add (new Vector2 (1f * _worldToUv, 1)); // w
		uv1.Add (new Vector2 (0, 0));
		uv1.Add (new Vector2 (1f * _worldToUv, 0)); // w
		uv1.Add (new Vector2 (0, 0));
		uv1.Add (new Vector2 (1f * _worldToUv, 0)); // w

		List<int> quadIndices = new List<int>();
		// Two triangles per side: top (0,5,1 / 0,4,5), right, bottom, then left, which together
		// enclose the inner rectangle.
		quadIndices.Add(0);
		quadIndices.Add(5);
		quadIndices.Add(1);
		quadIndices.Add(0);
		quadIndices.Add(4);
		quadIndices.Add(5);

		quadIndices.Add(1);
		quadIndices.Add(5);
		quadIndices.Add(6);
		quadIndices.Add(1);
		quadIndices.Add(6);
		quadIndices.Add(2);

		quadIndices.Add(7);
		quadIndices.Add(2);
		quadIndices.Add(6);
		quadIndices.Add(7);
		quadIndices.Add(3);
		quadIndices.Add(2);

		quadIndices.Add(0);
		quadIndices.Add(7);
		quadIndices.Add(4);
		quadIndices.Add(0);
		quadIndices.Add(3);
		quadIndices.Add(7);

		// Destroys the previous mesh so that each rebuild doesn't leave one behind;
		// DestroyImmediate also works in edit mode.
		if (_mesh)
		{
			Object.DestroyImmediate(_mesh);
		}

		_mesh = new Mesh ();
		
		// Example: _rectSize (10,5) with _offset 2 gives an inner x range of -10..10 and y of
		// -5..5, and an outer range of -12..12 and -7..7.
		float l = -_rectSize.x;
		float r = _rectSize.x;
		float t = _rectSize.y;
		float b = -_rectSize.y;

		List<Vector3> vertexBuffer = new List<Vector3> ();
		vertexBuffer.Add (new Vector3 (l - _offset    , t + _offset      , 0));
		vertexBuffer.Add (new Vector3 ( r + _offset   , t + _offset      , 0));
		vertexBuffer.Add (new Vector3 ( r + _offset   , b - _offset      , 0));
		vertexBuffer.Add (new Vector3 ( l - _offset   , b - _offset      , 0));
		vertexBuffer.Add (new Vector3 ( l             , t                , 0));
		vertexBuffer.Add (new Vector3 ( r             , t                , 0));
		vertexBuffer.Add (new Vector3 ( r             , b                , 0));
		vertexBuffer.Add (new Vector3 ( l             , b                , 0));

		_mesh.SetVertices (vertexBuffer);
		_mesh.SetUVs (0, uv1);
		_mesh.SetIndices (quadIndices.ToArray (), MeshTopology.Triangles, 0);
		
		MeshFilter filter = GetComponent<MeshFilter> ();
		filter.mesh = _mesh;
	}

	void Update()
	{
		if (_dirty)
		{
			// Cleared before rebuilding. Because it defaults to true, the first Update rebuilds
			// once more after Start.
			_dirty = false;
			RegenerateMesh();
		}

		_uvCache.y -= _speed * Time.deltaTime;

		// The C# remainder keeps the sign, so -1.3 becomes -0.3 and the offset stays between -1
		// and 1.
		_uvCache.y %= 1;

		if (_renderer)
			_renderer.material.SetTextureOffset("_MainTex", _uvCache);
	}
}
