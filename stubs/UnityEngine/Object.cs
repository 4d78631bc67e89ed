// Stand-in for the Unity engine (UnityEngine): Object, the base of everything the engine keeps (null once destroyed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int nextInstanceID = 1;

        [NonSerialized] private int m_InstanceID;
        [NonSerialized] private string m_Name;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyQueued;
        [NonSerialized] private HideFlags m_HideFlags;

        public Object()
        {
            m_InstanceID = System.Threading.Interlocked.Increment(ref nextInstanceID);
        }

        public string name
        {
            get
            {
                var c = this as Component;
                if (c != null) return c.m_GameObject != null ? c.m_GameObject.name : null;
                return m_Name ?? "";
            }
            set
            {
                var c = this as Component;
                if (c != null) { if (c.m_GameObject != null) c.m_GameObject.name = value; return; }
                m_Name = value;
            }
        }

        public HideFlags hideFlags { get { return m_HideFlags; } set { m_HideFlags = value; } }

        public int GetInstanceID() { return m_InstanceID; }

        /// <summary>A field-by-field copy with its own instance id (Instantiate of a plain asset).</summary>
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = System.Threading.Interlocked.Increment(ref nextInstanceID);
            copy.m_Destroyed = false;
            copy.m_DestroyQueued = false;
            return copy;
        }

        /// <summary>Whether the engine side of the object is there: not destroyed, and for a component, on a game object.</summary>
        internal virtual bool IsAlive
        {
            get { return !m_Destroyed; }
        }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull) return true;
            if (rhsNull) return !lhs.IsAlive;
            if (lhsNull) return !rhs.IsAlive;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Destroying ----

        /// <summary>Destroys the object at the end of the frame (or after <paramref name="t"/> seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            EngineCore.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            // allowDestroyingAssets is ignored here, so any object is destroyed at once; Unity
            // refuses to destroy an asset unless the flag is true and logs an error instead.
            EngineCore.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        /// <summary>Keeps the object's root over scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if ((object)target == null) return;
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go == null) return;
            Transform root = go.transform.root;
            if (root.parent == null) root.gameObject.m_DontDestroyOnLoad = true;
            if (root.gameObject != go)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        // ---- Instantiating ----

        public static Object Instantiate(Object original)
        {
            CheckOriginal(original);
            return Cloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            CheckOriginal(original);
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            CheckOriginal(original);
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            CheckOriginal(original);
            return Cloner.Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        private static void CheckOriginal(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        }

        // ---- Finding ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineCore.FindLoaded(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>(EngineCore.FindLoaded(type));
            return list.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in EngineCore.FindLoaded(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
