// Stand-in for the Unity engine (UnityEngine): scenes. None are written: a load ends the old scene and starts an empty one, raising what Unity raises.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal string m_Name;
        internal int m_BuildIndex;
        internal int m_Handle;

        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        /// <summary>
        /// Only the active scene counts as loaded, so a scene loaded additively reports false and
        /// sceneCount stays 1. Unity counts every loaded scene.
        /// </summary>
        public bool isLoaded { get { return m_Handle != 0 && m_Handle == SceneManager.active.m_Handle; } }
        public bool IsValid() { return m_Handle != 0; }

        /// <summary>The scene's root objects (all the engine's roots but those kept over loads).</summary>
        public GameObject[] GetRootGameObjects()
        {
            if (!isLoaded) return new GameObject[0];
            var list = new List<GameObject>();
            foreach (GameObject g in EngineCore.Roots()) if (!g.m_DontDestroyOnLoad) list.Add(g);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        private static readonly List<string> names = new List<string> { "BootScene" };
        private static int nextHandle = 2;
        internal static Scene active = new Scene { m_Name = "BootScene", m_BuildIndex = 0, m_Handle = 1 };
        private static readonly List<KeyValuePair<Scene, AsyncOperation>> pending = new List<KeyValuePair<Scene, AsyncOperation>>();
        private static readonly List<LoadSceneMode> pendingModes = new List<LoadSceneMode>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return 1; } }

        public static Scene GetActiveScene() { return active; }

        /// <summary>Scenes are known by the names asked for: the start scene is BootScene (index 0), each new name takes the next index.</summary>
        private static Scene Make(string name, int index)
        {
            // Any name or index makes a scene here, while Unity refuses, with a logged error, a
            // scene that is not in the build settings.
            if (name == null)
            {
                if (index < 0) throw new ArgumentException("Scene index must not be negative.");
                while (names.Count <= index) names.Add("Scene" + names.Count);
                name = names[index];
            }
            else
            {
                index = names.IndexOf(name);
                if (index < 0) { names.Add(name); index = names.Count - 1; }
            }
            return new Scene { m_Name = name, m_BuildIndex = index, m_Handle = nextHandle++ };
        }

        /// <summary>The load happens at the end of this frame, as Unity's does.</summary>
        public static void LoadScene(string sceneName) { Queue(Make(sceneName, -1), LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(Make(sceneName, -1), mode); }
        public static void LoadScene(int sceneBuildIndex) { Queue(Make(null, sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(Make(null, sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(Make(sceneName, -1), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(Make(sceneName, -1), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(Make(null, sceneBuildIndex), LoadSceneMode.Single); }

        private static AsyncOperation Queue(Scene scene, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<Scene, AsyncOperation>(scene, op));
            pendingModes.Add(mode);
            return op;
        }

        private static void Raise(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>End of frame: carries out the loads asked for.</summary>
        internal static void RunPending()
        {
            while (pending.Count > 0)
            {
                Scene scene = pending[0].Key;
                AsyncOperation op = pending[0].Value;
                LoadSceneMode mode = pendingModes[0];
                pending.RemoveAt(0);
                pendingModes.RemoveAt(0);
                Scene old = active;
                if (mode == LoadSceneMode.Single)
                {
                    EngineCore.UnloadScene();
                    active = scene;
                    Time.LevelLoaded();
                    Raise(() => { if (sceneUnloaded != null) sceneUnloaded(old); });
                }
                op.SetDone();
                Raise(() => { if (sceneLoaded != null) sceneLoaded(scene, mode); });
                if (mode == LoadSceneMode.Single)
                {
                    Raise(() => { if (activeSceneChanged != null) activeSceneChanged(old, scene); });
                    EngineCore.BroadcastAll("OnLevelWasLoaded", scene.buildIndex, true);
                }
            }
        }
    }
}

