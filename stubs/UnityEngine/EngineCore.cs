// Stand-in for the Unity engine (UnityEngine): the engine's inside: the scene's roots, script life cycle, destroying, and one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class EngineCore
    {
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> enabledScripts = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

        internal static object Lock = new object();

        // ---- Scene roots ----

        internal static void AddRoot(GameObject go)
        {
            if (!go.m_IsAsset && !roots.Contains(go)) roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }

        /// <summary>The scene's root objects, in the order they came (a copy).</summary>
        internal static GameObject[] Roots() { return roots.ToArray(); }

        internal static void SetAsset(GameObject go, bool asset)
        {
            foreach (GameObject g in go.SelfAndDescendants(true)) g.m_IsAsset = asset;
        }

        internal static void ParentChanged(Transform t)
        {
            foreach (Component c in t.m_GameObject.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && t.m_GameObject.IsLive) Messages.Message(mb, "OnTransformParentChanged");
            }
        }

        /// <summary>Scene objects and components of the type, on active game objects.</summary>
        internal static IEnumerable<Object> FindLoaded(Type type)
        {
            foreach (GameObject root in Roots())
                foreach (GameObject go in root.SelfAndDescendants(false))
                {
                    if (go.m_Destroyed) continue;
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (Component c in go.m_Components.ToArray())
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
        }

        // ---- Life cycle ----

        /// <summary>A component was added: a live script gets Awake, then OnEnable.</summary>
        internal static void Attached(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || !c.m_GameObject.IsLive) return;
            Awake(mb);
            if (mb.enabled && !mb.m_Destroyed && c.m_GameObject.IsLive) Enable(mb);
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            Messages.Message(mb, "Awake");
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableCalled || mb.m_Destroyed) return;
            mb.m_OnEnableCalled = true;
            enabledScripts.Add(mb);
            if (!mb.m_Started && !mb.m_StartQueued)
            {
                mb.m_StartQueued = true;
                pendingStart.Add(mb);
            }
            Messages.Message(mb, "OnEnable");
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            enabledScripts.Remove(mb);
            Messages.Message(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_GameObject == null || !mb.m_GameObject.IsLive || mb.m_Destroyed) return;
            if (mb.enabled) { Awake(mb); Enable(mb); }
            else Disable(mb);
        }

        /// <summary>The object became live (active in a scene): Awake and OnEnable down its hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in new List<GameObject>(go.SelfAndDescendants(false)))
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed || !g.IsLive) continue;
                    Awake(mb);
                    if (mb.enabled && !mb.m_Destroyed && g.IsLive) Enable(mb);
                }
            }
        }

        /// <summary>The object stopped being live: OnDisable down its hierarchy; its coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in new List<GameObject>(go.SelfAndDescendants(true)))
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null) Disable(mb);
                }
                Coroutines.StopAllOn(g);
            }
        }

        /// <summary>Calls Start on the scripts that are due one (before their first Update).</summary>
        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || mb.m_Destroyed || mb.m_GameObject == null) continue;
                    if (!mb.m_OnEnableCalled) continue; // queued again when enabled
                    mb.m_Started = true;
                    Messages.Message(mb, "Start");
                }
            }
        }

        /// <summary>Sends a per-frame message (Update, LateUpdate, FixedUpdate) to every live enabled script.</summary>
        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in enabledScripts.ToArray())
            {
                if (!mb.m_OnEnableCalled || mb.m_Destroyed || !mb.m_Started) continue;
                Messages.Message(mb, message);
            }
        }

        /// <summary>Sends a message with an argument to every live script (OnApplicationPause, OnLevelWasLoaded...).</summary>
        internal static void BroadcastAll(string message, object arg, bool hasArg)
        {
            foreach (GameObject root in Roots())
                foreach (GameObject go in new List<GameObject>(root.SelfAndDescendants(false)))
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        var mb = c as MonoBehaviour;
                        if (mb == null || mb.m_Destroyed || !mb.m_Awoken) continue;
                        if (hasArg) Messages.Message(mb, message, arg); else Messages.Message(mb, message);
                    }
        }

        // ---- Destroying ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                if (obj.m_DestroyQueued) return;
                obj.m_DestroyQueued = true;
            }
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>End of frame: destroys what is due.</summary>
        internal static void RunDestroys()
        {
            if (destroyQueue.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                if (destroyQueue[i].Value <= Time.time)
                {
                    due.Add(destroyQueue[i].Key);
                    destroyQueue.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object o in due) if (!o.m_Destroyed) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            var go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            var c = obj as Component;
            if (c != null) { DestroyComponent(c); return; }
            obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            GameObject go = c.m_GameObject;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                Coroutines.StopAll(mb);
                Invoker.Cancel(mb, null);
                if (mb.m_Awoken) Messages.Message(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            if (go != null) go.m_Components.Remove(c);
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>(go.SelfAndDescendants(true));
            foreach (GameObject g in all) g.m_DestroyQueued = true;
            if (go.IsLive) Deactivate(go);
            // Gone from the hierarchy first, so OnDestroy sees it detached.
            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else RemoveRoot(go);
            foreach (GameObject g in all)
            {
                Coroutines.StopAllOn(g);
                foreach (Component c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Invoker.Cancel(mb, null);
                        if (mb.m_Awoken && !mb.m_Destroyed) Messages.Message(mb, "OnDestroy");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
        }

        /// <summary>Destroys every scene object not kept over loads (a new scene).</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject root in Roots())
                if (!root.m_DontDestroyOnLoad && !root.m_Destroyed) DestroyNow(root);
        }

        // ---- One frame ----

        internal static void Frame(float step)
        {
            Time.Advance(step);
            RunStarts();
            Time.inFixedTimeStep = true;
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1E-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Coroutines.Run(Coroutines.Phase.FixedUpdate);
            }
            Time.inFixedTimeStep = false;
            RunStarts();
            Broadcast("Update");
            Animator.RaiseEvents();
            Invoker.Run();
            Coroutines.Run(Coroutines.Phase.Update);
            RunStarts();
            Broadcast("LateUpdate");
            Application.RaiseBeforeRender();
            MainThread.RunPosted();
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            // Queued destroys run only here, after the end-of-frame coroutines. Unity carries out
            // Destroy after the current Update loop and before rendering, so here the
            // before-render handlers and WaitForEndOfFrame coroutines still see objects destroyed
            // earlier in the frame.
            RunDestroys();
            SceneManagement.SceneManager.RunPending();
        }

        /// <summary>Tells every script the application quits, as Unity does on exit.</summary>
        internal static void Quit()
        {
            // Only OnApplicationQuit is sent. On exit Unity then also calls OnDisable and
            // OnDestroy on the scene's scripts, which this does not.
            BroadcastAll("OnApplicationQuit", null, false);
        }
    }
}
