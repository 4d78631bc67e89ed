// Stand-in for the Unity engine (UnityEngine): Texture, Texture2D (pixels kept for real; PNG and JPG read and written) and Sprite.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        BGRA32 = 14
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        [SerializeField] private FilterMode m_FilterMode = FilterMode.Bilinear;
        [SerializeField] private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

        public virtual int width { get { return 0; } set { throw new NotSupportedException("Can't set the width of a texture."); } }
        public virtual int height { get { return 0; } set { throw new NotSupportedException("Can't set the height of a texture."); } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
    }

    public sealed class Texture2D : Texture
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;
        [SerializeField] private TextureFormat m_Format;
        [SerializeField] private Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and only the full-size pixels are kept in this stub, whereas Unity
        /// also allocates the smaller mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Format = textureFormat;
            m_Pixels = new Color32[m_Width * m_Height];
            // A new texture is grey-white with alpha, as Unity fills it.
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(205, 205, 205, 205);
        }

        private Texture2D() { }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }
        public TextureFormat format { get { return m_Format; } }

        /// <summary>A texture read from PNG or JPG bytes (null when they are not an image).</summary>
        internal static Texture2D FromImage(byte[] data, string name)
        {
            var t = new Texture2D(0, 0);
            if (!t.LoadImage(data)) return null;
            t.name = name;
            return t;
        }

        /// <summary>Replaces size and pixels with those of the PNG or JPG image; false (and an 8x8 red-white check) when the bytes are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                StbImageSharp.ImageResult img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                m_Width = img.Width;
                m_Height = img.Height;
                m_Format = TextureFormat.RGBA32;
                m_Pixels = new Color32[m_Width * m_Height];
                // Images are stored top row first; textures bottom row first.
                for (int y = 0; y < m_Height; y++)
                    for (int x = 0; x < m_Width; x++)
                    {
                        int s = ((m_Height - 1 - y) * m_Width + x) * 4;
                        m_Pixels[y * m_Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                    }
                return true;
            }
            catch (Exception)
            {
                m_Width = m_Height = 8;
                m_Pixels = new Color32[64];
                for (int i = 0; i < 64; i++) m_Pixels[i] = ((i / 8 + i % 8) & 1) == 0 ? new Color32(255, 0, 0, 255) : new Color32(255, 255, 255, 255);
                return false;
            }
        }

        /// <summary>
        /// markNonReadable is ignored in this stub, so the pixels stay readable; in Unity, true
        /// drops the CPU copy after loading and later pixel reads fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable) { return LoadImage(data); }

        private byte[] TopDownRgba()
        {
            var data = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int d = ((m_Height - 1 - y) * m_Width + x) * 4;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b; data[d + 3] = c.a;
                }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownRgba(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, Mathf.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            // Coordinates outside the texture are always clamped here, whatever wrapMode holds;
            // Unity repeats them instead when the wrap mode is Repeat.
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>The colour at normalized coordinates, blended from the four nearest pixels.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            // Neighbours past an edge come from GetPixel and so are clamped even under a Repeat
            // wrap mode, where Unity would blend with the pixels of the opposite edge.
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }

        public Color[] GetPixels()
        {
            var result = new Color[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = m_Pixels[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
        }

        /// <summary>Nothing to upload: the pixels are already what GetPixel reads.</summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// makeNoLongerReadable is ignored as well: the pixels stay readable here, while Unity
        /// frees the CPU copy when it is true.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit = 100f;

        private Sprite() { }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        /// <summary>The pivot in pixels from the rect's lower left corner.</summary>
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(m_Rect.width, m_Rect.height) / m_PixelsPerUnit;
                Vector2 center = (new Vector2(m_Rect.width / 2f, m_Rect.height / 2f) - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(center, new Vector3(size.x, size.y, 0.2f));
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        /// <summary>A sprite over that part of the texture; pivot is normalized (0.5, 0.5 is the middle).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) return null;
            var s = new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit
            };
            s.name = texture.name;
            return s;
        }
    }
}
