// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and ray casts against the colliders' boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The collider's box in world space.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>Where the ray enters the collider's world box, if it does.</summary>
        internal virtual bool Hit(Ray ray, float maxDistance, out float distance)
        {
            return bounds.IntersectRay(ray, out distance) && distance <= maxDistance;
        }

        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            Vector3 e = size * 0.5f;
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds { get { return WorldBox(m_Center, m_Size); } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        /// <summary>
        /// A box around the sphere, so a ray through the box's corners hits here even though it
        /// would miss the sphere in Unity.
        /// </summary>
        public override Bounds bounds { get { return WorldBox(m_Center, Vector3.one * (m_Radius * 2f)); } }
    }

    public class Rigidbody : Component
    {
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        /// <summary>
        /// Only stored; nothing here moves the body or changes this value, whereas Unity's physics
        /// step does both.
        /// </summary>
        public Vector3 velocity { get; set; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Vector3 point { get { return m_Point; } }
        public float distance { get { return m_Distance; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        /// <summary>The nearest enabled 3D collider on a live object of the layers whose box the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (Object o in EngineCore.FindLoaded(typeof(Collider)))
            {
                var c = (Collider)o;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                if (c.Hit(ray, maxDistance, out d) && d < best)
                {
                    best = d;
                    hitInfo.m_Collider = c;
                    hitInfo.m_Distance = d;
                    hitInfo.m_Point = ray.GetPoint(d);
                }
            }
            return hitInfo.m_Collider != null;
        }

        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask); }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(m_Offset), Vector3.zero); } }

        /// <summary>Whether the world point lies inside the collider's box (its x and y).</summary>
        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(offset);
                Vector3 s = transform.lossyScale;
                // An axis-aligned box that ignores the object's rotation; Unity's 2D box turns
                // with the object, so OverlapPoint gives different results for a rotated box.
                return new Bounds(c, new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), 0f));
            }
        }
    }
}
