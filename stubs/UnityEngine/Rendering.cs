// Stand-in for the Unity engine (UnityEngine): what draws (renderers, materials, shaders, meshes, text meshes, lights, layers); headless, they keep their state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = int.MaxValue;

        private Shader() { }

        /// <summary>Every shader name is known (there is nothing to compile headless); the same name gives the same shader.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out s) || s == null)
                {
                    // Any non-null name makes a shader here, while Unity's Find gives null for a
                    // shader it cannot find.
                    s = new Shader();
                    s.name = name;
                    shaders[name] = s;
                }
            }
            return s;
        }
    }

    /// <summary>A material keeps the properties set on it, by name.</summary>
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        private Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
            renderQueue = source.renderQueue;
            name = source.name;
        }

        internal Material() : this(Shader.Find("Standard")) { }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        private T Get<T>(string key, T fallback)
        {
            object v;
            return m_Properties.TryGetValue(key, out v) && v is T ? (T)v : fallback;
        }

        /// <summary>
        /// This is true for any property ever set on the material, whatever its shader, while Unity
        /// asks the shader whether it has the property.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Properties.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }

        public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetInt(string propertyName, int value) { m_Properties[propertyName] = (float)value; }
        public int GetInt(string propertyName) { return (int)Get(propertyName, 0f); }
        public void SetTexture(string propertyName, Texture value) { m_Properties[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Properties[propertyName + "_ST_offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST_offset", Vector2.zero); }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Properties[propertyName + "_ST_scale"] = scale; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST_scale", Vector2.one); }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];
        private Vector2[] m_UV = new Vector2[0];
        private Color[] m_Colors = new Color[0];

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; } }
        public int vertexCount { get { return m_Vertices.Length; } }

        public Bounds bounds
        {
            get
            {
                if (m_Vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
                foreach (Vector3 v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
                var b = new Bounds();
                b.SetMinMax(lo, hi);
                return b;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
        }

        public void SetVertices(List<Vector3> inVertices) { m_Vertices = inVertices.ToArray(); }
        /// <summary>
        /// Only channel 0 is kept and other channels are dropped, while Unity stores UVs for its
        /// other channels as well.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_UV = uvs.ToArray(); }
        /// <summary>
        /// Topology and submesh are ignored: every call replaces the one index list, while Unity
        /// keeps one per submesh.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { m_Triangles = (int[])indices.Clone(); }
        public void SetTriangles(int[] triangles, int submesh) { m_Triangles = (int[])triangles.Clone(); }
        /// <summary>
        /// Both are empty. bounds is worked out from the current vertices on every read, and no
        /// normals are kept or computed, unlike in Unity.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        /// <summary>The filter's own mesh (a copy of the shared one is made the first time, as Unity does).</summary>
        public Mesh mesh
        {
            get
            {
                // Unlike Unity, no copy is made: the shared mesh itself is returned, so edits show
                // in every filter sharing it. A new empty mesh is made only when none is set.
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Mesh.name = "Mesh"; }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    public static class SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        /// <summary>Layer ids: "Default" is 0; any other name gets its own id the first time it is named.</summary>
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            lock (names)
            {
                int i = names.IndexOf(name);
                // An unknown name becomes a new layer here, while Unity only knows the sorting
                // layers defined in the project settings.
                if (i < 0) { names.Add(name); i = names.Count - 1; }
                return i;
            }
        }

        public static string IDToName(int id)
        {
            lock (names) return id >= 0 && id < names.Count ? names[id] : "<unknown layer>";
        }
    }

    public struct LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private static readonly List<string> layers = new List<string>(builtIn);

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        /// <summary>Unity's built-in layers keep their numbers; a project layer gets the next free number (8 and up) the first time it is named.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (layers)
            {
                int i = layers.IndexOf(layerName);
                if (i >= 0) return i;
                while (layers.Count < 8) layers.Add("");
                if (layers.Count >= 32) return -1;
                layers.Add(layerName);
                return layers.Count - 1;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (layers) return layer >= 0 && layer < layers.Count ? layers[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;
        private bool m_MaterialsOwned;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>Enabled on an active object (there is no camera to cull it).</summary>
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public string sortingLayerName { get { return SortingLayer.IDToName(m_SortingLayerID); } set { m_SortingLayerID = SortingLayer.NameToID(value); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_MaterialsOwned = false; } }

        /// <summary>The renderer's own materials: copies of the shared ones, made the first time they are asked for.</summary>
        public Material[] materials
        {
            get { OwnMaterials(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_MaterialsOwned = true; }
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) { m_Materials = new[] { new Material() }; m_MaterialsOwned = true; }
                OwnMaterials();
                return m_Materials[0];
            }
            set { sharedMaterial = value; m_MaterialsOwned = true; }
        }

        private void OwnMaterials()
        {
            if (m_MaterialsOwned) return;
            m_MaterialsOwned = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null)
                {
                    var m = new Material(m_Materials[i]);
                    m.name = m_Materials[i].name + " (Instance)";
                    m_Materials[i] = m;
                }
        }

        /// <summary>A unit box at the object's place and scale (there is no geometry to measure).</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                if (f == null || f.sharedMesh == null) return base.bounds;
                Bounds local = f.sharedMesh.bounds;
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                Vector3 e = local.extents;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Transform[] m_Bones = new Transform[0];
        [SerializeField] private Transform m_RootBone;
        [SerializeField] private Mesh m_Mesh;

        public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = value != null ? (Transform[])value.Clone() : new Transform[0]; } }
        public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        /// <summary>The sprite's rectangle in world space (in units of its pixels per unit).</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = m_Sprite.bounds;
                Vector3 s = transform.lossyScale;
                // Only scale is applied to the size, and flipX and flipY do not change it. A
                // rotated sprite therefore keeps an unrotated box, while Unity's bounds grow to
                // enclose the rotated rectangle.
                return new Bounds(transform.TransformPoint(local.center), new Vector3(Math.Abs(local.size.x * s.x), Math.Abs(local.size.y * s.y), 0f));
            }
        }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private int m_FontSize;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] private LightType m_Type = LightType.Point;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_Range = 10f;

        public LightType type { get { return m_Type; } set { m_Type = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
        public float range { get { return m_Range; } set { m_Range = value; } }
    }
}
