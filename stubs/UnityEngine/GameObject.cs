// Stand-in for the Unity engine (UnityEngine): GameObject, its components, activity, messages and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        [NonSerialized] private int m_Layer;
        [NonSerialized] private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>A game object for the scene, or (asset) one kept aside as a loaded prefab.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset) EngineCore.AddRoot(this);
        }

        internal override bool IsAlive { get { return !m_Destroyed; } }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public int layer
        {
            get { return m_Layer; }
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                m_Layer = value;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any tag string is accepted here, and null or empty becomes "Untagged", unlike Unity,
            // which throws when the tag is not defined in the project's tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// This is only a plain string comparison, unlike Unity, which logs an error when the tag
        /// is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool isStatic { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        [Obsolete("gameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        /// <summary>In the scene and active up to the root: its scripts get their messages.</summary>
        internal bool IsLive { get { return !m_IsAsset && !m_Destroyed && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            bool isLive = IsLive;
            if (!wasLive && isLive) EngineCore.Activate(this);
            else if (wasLive && !isLive) EngineCore.Deactivate(this);
        }

        // ---- Components ----

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (componentType == typeof(Transform)) return m_Transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            Component c = Cloner.NewComponent(componentType);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineCore.Attached(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
        }

        /// <summary>This object and its descendants, depth first, skipping inactive ones unless asked.</summary>
        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                yield return go;
                List<Transform> ch = go.m_Transform.m_Children;
                for (int i = ch.Count - 1; i >= 0; i--)
                {
                    GameObject child = ch[i].m_GameObject;
                    if (includeInactive || child.m_ActiveSelf) stack.Push(child);
                }
            }
        }

        internal IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy) yield return t.m_GameObject;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in SelfAndDescendants(includeInactive))
            {
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in SelfAndDescendants(includeInactive))
            {
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (GameObject go in SelfAndDescendants(includeInactive)) list.AddRange(go.GetComponents(type));
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (GameObject go in SelfAndDescendants(includeInactive))
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
        }

        public Component GetComponentInParent(Type type)
        {
            foreach (GameObject go in SelfAndAncestors(false))
            {
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            foreach (GameObject go in SelfAndAncestors(false))
            {
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (GameObject go in SelfAndAncestors(includeInactive)) list.AddRange(go.GetComponents(type));
            return list.ToArray();
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in SelfAndAncestors(includeInactive)) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        // ---- Messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in new List<GameObject>(SelfAndAncestors(false)))
                received |= Messages.Send(go, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in new List<GameObject>(SelfAndDescendants(false)))
                received |= Messages.Send(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- Finding ----

        /// <summary>An active game object by name, or by path from a root ("a/b", "/root/child").</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                bool rooted = name.StartsWith("/");
                string path = rooted ? name.Substring(1) : name;
                foreach (GameObject root in EngineCore.Roots())
                {
                    if (!root.m_ActiveSelf) continue;
                    if (rooted)
                    {
                        int slash = path.IndexOf('/');
                        string first = slash < 0 ? path : path.Substring(0, slash);
                        if (root.name != first) continue;
                        if (slash < 0) return root;
                        Transform t = root.m_Transform.Find(path.Substring(slash + 1));
                        if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                    }
                    else
                    {
                        int slash = path.IndexOf('/');
                        string first = path.Substring(0, slash), rest = path.Substring(slash + 1);
                        foreach (GameObject go in root.SelfAndDescendants(false))
                        {
                            if (go.name != first) continue;
                            Transform t = go.m_Transform.Find(rest);
                            if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject root in EngineCore.Roots())
                foreach (GameObject go in root.SelfAndDescendants(false))
                    if (go.name == name) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null in this stub, and FindGameObjectsWithTag gives an
        /// empty array, unlike Unity, which throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject root in EngineCore.Roots())
                foreach (GameObject go in root.SelfAndDescendants(false))
                    if (go.m_Tag == tag) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject root in EngineCore.Roots())
                foreach (GameObject go in root.SelfAndDescendants(false))
                    if (go.m_Tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
