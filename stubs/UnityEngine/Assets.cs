// Stand-in for the Unity engine (UnityEngine): Resources and AssetBundle loads from Assets/Resources/ (text, bytes, PNG/JPG, WAV), and blank placeholder prefabs, with the layout of the project's prefab file where there is one (PrefabLayout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal static TextAsset FromBytes(byte[] bytes, string name)
        {
            var t = new TextAsset();
            t.m_Bytes = bytes;
            t.name = name;
            return t;
        }

        public byte[] bytes { get { return m_Bytes; } }

        /// <summary>The bytes as UTF-8 text (a byte-order mark is left out).</summary>
        public string text
        {
            get
            {
                byte[] b = m_Bytes;
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8.GetString(b);
            }
        }

        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal ResourceRequest(Object asset) : base(true) { m_Asset = asset; }
        public Object asset { get { return m_Asset; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        internal AssetBundleRequest(Object asset) : base(true) { m_Asset = asset; }
        public Object asset { get { return m_Asset; } }
        public Object[] allAssets { get { return m_Asset != null ? new[] { m_Asset } : new Object[0]; } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        internal AssetBundleCreateRequest(AssetBundle bundle) : base(true) { m_Bundle = bundle; }
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    /// <summary>Finds and makes the assets the Resources and AssetBundle calls hand out.</summary>
    internal static class AssetStore
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] AudioExtensions = { ".wav", ".ogg", ".mp3" };
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> scriptTypes = new Dictionary<string, Type>();

        /// <summary>The files under Assets/Resources/ that stand for the asset path (any extension; case ignored where no exact match).</summary>
        private static List<string> FilesFor(string path)
        {
            var result = new List<string>();
            string folder = Paths.ResourcesFolder;
            path = path.Replace('\\', '/').TrimStart('/');
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            string file = Path.GetFileName(path);
            if (dir == null || !Directory.Exists(dir))
            {
                dir = FindFolderIgnoringCase(folder, Path.GetDirectoryName(path));
                if (dir == null) return result;
            }
            foreach (string f in Directory.GetFiles(dir))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                string name = Path.GetFileName(f);
                if (name == file || Path.GetFileNameWithoutExtension(name) == file) result.Insert(0, f);
            }
            if (result.Count == 0)
                foreach (string f in Directory.GetFiles(dir))
                {
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Path.GetFileName(f), file, StringComparison.OrdinalIgnoreCase)) result.Add(f);
                }
            return result;
        }

        private static string FindFolderIgnoringCase(string root, string relative)
        {
            string dir = root;
            if (string.IsNullOrEmpty(relative)) return Directory.Exists(root) ? root : null;
            foreach (string part in relative.Replace('\\', '/').Split('/'))
            {
                if (part.Length == 0) continue;
                if (!Directory.Exists(dir)) return null;
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                dir = next;
            }
            return dir;
        }

        private static bool Has(string[] list, string ext)
        {
            foreach (string e in list) if (string.Equals(e, ext, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>The asset a file holds, as the type asked for (null when the file cannot be that).</summary>
        private static Object FromFile(string file, string name, Type type)
        {
            string ext = Path.GetExtension(file);
            if (Has(ImageExtensions, ext))
            {
                Texture2D tex = Texture2D.FromImage(File.ReadAllBytes(file), name);
                if (tex == null) return null;
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                return type.IsAssignableFrom(typeof(Texture2D)) ? tex : null;
            }
            if (Has(AudioExtensions, ext))
                return type.IsAssignableFrom(typeof(AudioClip)) ? AudioClip.FromFile(file, name) : null;
            if (string.Equals(ext, ".prefab", StringComparison.OrdinalIgnoreCase)) return null;
            if (string.Equals(ext, ".mat", StringComparison.OrdinalIgnoreCase))
            {
                if (!type.IsAssignableFrom(typeof(Material))) return null;
                var m = new Material(Shader.Find("Standard"));
                m.name = name;
                return m;
            }
            return type.IsAssignableFrom(typeof(TextAsset)) ? TextAsset.FromBytes(File.ReadAllBytes(file), name) : null;
        }

        /// <summary>Resources.Load: the file's asset, else for a prefab (GameObject, Component or untyped, outside a folder of data files) a blank placeholder, else null.</summary>
        internal static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (type == null) type = typeof(Object);
            string key = path + "|" + type.FullName;
            Object found;
            lock (cache)
            {
                if (cache.TryGetValue(key, out found) && found != null) return found;
            }
            string name = Path.GetFileName(path.TrimEnd('/'));
            found = null;
            try
            {
                foreach (string f in FilesFor(path))
                {
                    found = FromFile(f, Path.GetFileNameWithoutExtension(f), type);
                    if (found != null) break;
                }
            }
            catch (IOException e)
            {
                Debug.LogWarning("Resources: cannot read " + path + ": " + e.Message);
            }
            if (found == null && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && !InDataFolder(path))
            {
                // One placeholder a path, whatever type it is loaded as, as one prefab is one asset.
                GameObject prefab;
                lock (cache)
                {
                    Object known;
                    prefab = cache.TryGetValue(path + "|placeholder", out known) ? known as GameObject : null;
                    if (prefab == null)
                    {
                        // The asset is named as its file is, whatever case the load asked for ("SpeedUpPopup" is SpeedUpPopUp.prefab).
                        string file = FilesFor(path).Find(f => string.Equals(Path.GetExtension(f), ".prefab", StringComparison.OrdinalIgnoreCase));
                        cache[path + "|placeholder"] = prefab = Placeholder(file != null ? Path.GetFileNameWithoutExtension(file) : name);
                        if (file != null) PrefabLayout.Apply(prefab, file);
                    }
                }
                found = type == typeof(Object) || type == typeof(GameObject) ? (Object)prefab : PrefabComponent(prefab, type);
            }
            if (found != null) lock (cache) cache[key] = found;
            return found;
        }

        /// <summary>Whether the asset's folder under Assets/Resources/ holds files and none of them a prefab (the map's
        /// blocks, the languages): a missing asset there is a data file that is not there, which Unity answers null.</summary>
        private static bool InDataFolder(string path)
        {
            string relative = Path.GetDirectoryName(path.Replace('\\', '/').TrimStart('/')) ?? "";
            string dir = Path.Combine(Paths.ResourcesFolder, relative);
            if (!Directory.Exists(dir)) dir = FindFolderIgnoringCase(Paths.ResourcesFolder, relative);
            if (dir == null) return false;
            bool any = false;
            foreach (string f in Directory.GetFiles(dir))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (f.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) return false;
                any = true;
            }
            return any;
        }

        private static Component PrefabComponent(GameObject prefab, Type type)
        {
            Component c = prefab.GetComponent(type);
            if (c == null && !type.IsAbstract) c = prefab.AddComponent(type);
            return c;
        }

        /// <summary>The MonoBehaviour class of that name in the loaded assemblies (the game's first), or null.</summary>
        private static Type ScriptNamed(string name)
        {
            return ClassNamed(name, typeof(MonoBehaviour));
        }

        /// <summary>The class of that kind (MonoBehaviour, Component) with that name or full name in the loaded
        /// assemblies (the stand-in engine's last), or null.</summary>
        internal static Type ClassNamed(string name, Type kind)
        {
            lock (scriptTypes)
            {
                Type t;
                string key = kind.Name + "|" + name;
                if (scriptTypes.TryGetValue(key, out t)) return t;
                t = null;
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                Array.Sort(assemblies, (a, b) => (a == typeof(Object).Assembly ? 1 : 0).CompareTo(b == typeof(Object).Assembly ? 1 : 0));
                foreach (Assembly a in assemblies)
                {
                    if (a.IsDynamic) continue;
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type c in types)
                        if (c != null && (c.Name == name || c.FullName == name) && !c.IsAbstract && !c.IsGenericTypeDefinition && kind.IsAssignableFrom(c)) { t = c; break; }
                    if (t != null) break;
                }
                scriptTypes[key] = t;
                return t;
            }
        }

        /// <summary>How deep blank children go below the placeholder's own script.</summary>
        private const int PlaceholderDepth = 6;

        /// <summary>
        /// The blank stand-in of a prefab that is not there: a game object named after the asset carrying the
        /// script of that name where one exists, its serialized GameObject and Component fields (those of the
        /// [Serializable] classes it holds too) filled with blank children of those types (arrays left empty,
        /// but for the places of an array its initializer sized), and theirs in turn, down to PlaceholderDepth;
        /// a field of a type already being filled above it stays empty.
        /// </summary>
        internal static GameObject Placeholder(string name)
        {
            var go = new GameObject(name, true);
            Type script = ScriptNamed(name);
            if (script == null) return go;
            Component main = go.AddComponent(script);
            if (main != null) FillBlank(main, new HashSet<Type> { script }, 1);
            return go;
        }

        internal static void FillBlank(Component owner, HashSet<Type> path, int depth)
        {
            FillBlank(owner, owner.transform, path, depth);
        }

        /// <summary>A [Serializable] class of the game's that a field holds has its own fields filled too, their blank children under the owner's object.</summary>
        internal static void FillBlank(object owner, Transform under, HashSet<Type> path, int depth)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(owner.GetType()))
            {
                Type ft = f.FieldType;
                if (ft.IsArray && f.GetValue(owner) is Array items)
                {
                    // An array the script's initializer sized: its empty places get blank children too.
                    Type et = ft.GetElementType();
                    if (et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) && !et.IsAbstract && et != typeof(Transform))
                        for (int i = 0; i < items.Length; i++)
                            if (items.GetValue(i) as Object == null)
                            {
                                var slot = new GameObject(f.Name + i, true);
                                slot.transform.SetParent(under, false);
                                Object element = et == typeof(GameObject) ? (Object)slot : slot.AddComponent(et);
                                items.SetValue(element, i);
                                if (element is Component c && depth < PlaceholderDepth && !path.Contains(et)) FillBlank(c, path, depth + 1);
                            }
                    continue;
                }
                object held = f.GetValue(owner);
                if (held != null && !ft.IsValueType && ft.Assembly != typeof(Object).Assembly && Cloner.IsCustomSerializable(ft))
                {
                    if (path.Contains(ft)) continue;
                    path.Add(ft);
                    FillBlank(held, under, path, depth);
                    path.Remove(ft);
                    continue;
                }
                bool isGo = ft == typeof(GameObject);
                bool isComponent = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract;
                if (!isGo && !isComponent) continue;
                if (path.Contains(ft) || held as Object != null) continue;
                var child = new GameObject(f.Name, true);
                child.transform.SetParent(under, false);
                Object value = isGo ? (Object)child : ft == typeof(Transform) ? child.transform : child.AddComponent(ft);
                f.SetValue(owner, value);
                var component = value as Component;
                if (component == null || isGo || ft == typeof(Transform) || depth >= PlaceholderDepth) continue;
                path.Add(ft);
                FillBlank(component, path, depth + 1);
                path.Remove(ft);
            }
        }

        internal static void Forget(Object asset)
        {
            lock (cache)
            {
                var keys = new List<string>();
                foreach (KeyValuePair<string, Object> kv in cache) if (ReferenceEquals(kv.Value, asset)) keys.Add(kv.Key);
                foreach (string k in keys) cache.Remove(k);
            }
        }

        /// <summary>An asset name as a bundle gives it ("Assets/Resources/UI/X.prefab", "ui/x") as a path under Resources.</summary>
        internal static string BundlePath(string name)
        {
            string p = name.Replace('\\', '/');
            const string prefix = "assets/resources/";
            if (p.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) p = p.Substring(prefix.Length);
            string ext = Path.GetExtension(p);
            if (ext.Length > 0) p = p.Substring(0, p.Length - ext.Length);
            return p;
        }
    }

    public sealed class Resources
    {
        public static Object Load(string path) { return AssetStore.Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance) { return AssetStore.Load(path, systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)AssetStore.Load(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

        /// <summary>Lets the asset be read anew from its file next time.</summary>
        public static void UnloadAsset(Object assetToUnload) { if ((object)assetToUnload != null) AssetStore.Forget(assetToUnload); }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
    }

    /// <summary>A bundle file's assets are the project's assets under Assets/Resources/, found by name.</summary>
    public class AssetBundle : Object
    {
        private AssetBundle() { }

        private static AssetBundle Open(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            var b = new AssetBundle();
            b.name = Path.GetFileNameWithoutExtension(path);
            return b;
        }

        [Obsolete("Method CreateFromFile has been renamed to LoadFromFile (UnityUpgradable) -> LoadFromFile(*)", false)]
        public static AssetBundle CreateFromFile(string path) { return Open(path); }

        public static AssetBundle LoadFromFile(string path) { return Open(path); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(Open(path)); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed || name == null) return null;
            return AssetStore.Load(AssetStore.BundlePath(name), type);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(LoadAsset(name, type)); }

        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }
}
