// Stand-in for the Unity engine (UnityEngine): Camera (projection computed for real, nothing drawn) and Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The screen of the headless player: a size the game may change, nothing shown.</summary>
    public static class Screen
    {
        private static int s_Width = 1280;
        private static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        /// <summary>
        /// Always 160 here. Unity reports the display's real dpi, or 0 when it can't tell.
        /// </summary>
        public static float dpi { get { return 160f; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The new size takes effect at once, so width and height change right away. Unity switches
        /// resolution only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0) s_Width = width;
            if (height > 0) s_Height = height;
            fullScreen = fullscreen;
        }
    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClip = 0.3f;
        [SerializeField] private float m_FarClip = 1000f;
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        public Camera() { lock (cameras) cameras.Add(this); }

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Live())
                    if (c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>The camera rendering now: none, headless.</summary>
        public static Camera current { get { return null; } }

        public static Camera[] allCameras { get { return Live().ToArray(); } }
        public static int allCamerasCount { get { return Live().Count; } }

        private static List<Camera> Live()
        {
            var list = new List<Camera>();
            lock (cameras)
            {
                cameras.RemoveAll(c => c.m_Destroyed);
                foreach (Camera c in cameras)
                    if (c.m_GameObject != null && c.enabled && c.m_GameObject.IsLive) list.Add(c);
            }
            list.Sort((a, b) => a.m_Depth.CompareTo(b.m_Depth));
            return list;
        }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClip; } set { m_NearClip = value; } }
        public float farClipPlane { get { return m_FarClip; } set { m_FarClip = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public Rect pixelRect
        {
            get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
            set { m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        // Camera space: the camera's local space without scale, looking down +z.
        private Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        private Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }

        /// <summary>Half the view's height and width at that distance from the camera.</summary>
        private Vector2 HalfExtent(float distance)
        {
            float h = m_Orthographic ? m_OrthographicSize : distance * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = ToCamera(position);
            Vector2 half = HalfExtent(p.z);
            if (half.y == 0f) return new Vector3(0.5f, 0.5f, p.z);
            return new Vector3(0.5f + p.x / (2f * half.x), 0.5f + p.y / (2f * half.y), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent(position.z);
            return FromCamera(new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width > 0f ? (position.x - r.x) / r.width : 0f, r.height > 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClip));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, m_FarClip));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>Draws nothing headless.</summary>
        public void Render() { }
    }
}
