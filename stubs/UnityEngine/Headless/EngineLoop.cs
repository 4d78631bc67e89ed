// Stand-in for the Unity engine (UnityEngine): the headless player loop: fixed-step frames and the commands read between them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Headless
{
    /// <summary>What a component shows on the screen (a label's text, a sprite's name), for the loop's <c>screen</c> command.</summary>
    public interface IDescribe
    {
        string Describe();
    }

    /// <summary>
    /// Runs the frames of the stand-in engine and, between them, the commands of a TextReader:
    /// <c>screen [path]</c>, <c>click path</c>, <c>type path text</c>, <c>send path method [arg]</c>, <c>tap x y</c>, <c>drag path dx dy</c>,
    /// <c>press path</c>, <c>release [path]</c>, <c>frames n</c>, <c>quit</c>.
    /// Paths go from a root, by name, "/Root/Child"; a quoted path may hold spaces; "Name[2]" is the third sibling of that name.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Seconds of game time a frame moves (1/30 s by default).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>When true, frames keep to the wall clock (a frame lasts FrameStep); else they run as fast as they
        /// can, but while a web request is out, as on a device game time does not run ahead of the wall clock (the
        /// game's own timeouts count game time).</summary>
        public static bool Paced;

        /// <summary>What NGUI's camera does with a touch on the object (set by the NGUI stand-in). True when it was handled.</summary>
        public static Func<GameObject, bool> ClickHook;

        /// <summary>A touch at that screen point, as the gesture kit takes it (set by the FingerGestures stand-in).</summary>
        public static Action<Vector2> TapHook;

        /// <summary>A finger put down on the object, moved by that many screen pixels and lifted, as NGUI's camera takes
        /// it (set by the NGUI stand-in). True when a script on it took the drag.</summary>
        public static Func<GameObject, Vector2, bool> DragHook;

        /// <summary>A finger put down on the object and held, as NGUI's camera takes it (set by the NGUI stand-in). True
        /// when a script on it took the press.</summary>
        public static Func<GameObject, bool> PressHook;

        /// <summary>The finger held on the object (null: the one put down last) lifted (set by the NGUI stand-in). True
        /// when one was held there.</summary>
        public static Func<GameObject, bool> ReleaseHook;

        /// <summary>Typing text into the input on the object (set by the NGUI stand-in). True when there was an input.</summary>
        public static Func<GameObject, string, bool> TypeHook;

        /// <summary>The folder holding Assets/ (else found up from the current directory, or from UNITY_STANDIN_PROJECT).</summary>
        public static string ProjectFolder { get { return Paths.ProjectFolder; } set { Paths.ProjectFolder = value; } }

        /// <summary>The working folder for persistent data, cache and PlayerPrefs (else UNITY_STANDIN_DATA, or the temp folder).</summary>
        public static string DataFolder { get { return Paths.DataFolder; } set { Paths.DataFolder = value; } }

        /// <summary>Whether the game asked to quit (Application.Quit) or the loop was told to.</summary>
        public static bool QuitRequested { get { return Application.quitRequested; } }

        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        private static double nextFrameAt;

        /// <summary>Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void RunFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            if (Paced || HttpExchange.InFlight > 0)
            {
                if (nextFrameAt > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nextFrameAt - now));
                nextFrameAt = Math.Max(nextFrameAt, now) + FrameStep;
            }
            else nextFrameAt = now + FrameStep;
            EngineCore.Frame(FrameStep);
        }

        /// <summary>Runs n frames (fewer if the game quits).</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !Application.quitRequested; i++) RunFrame();
        }

        /// <summary>Runs frames until the condition holds or maxFrames ran; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !Application.quitRequested; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        /// <summary>Ends the game as Unity does on exit: OnApplicationQuit to every script, PlayerPrefs saved.</summary>
        public static void Quit()
        {
            Application.quitRequested = true;
            EngineCore.Quit();
            PlayerPrefs.Save();
        }

        /// <summary>The player leaves or comes back to the app: OnApplicationPause(paused) and OnApplicationFocus(!paused) to every script.</summary>
        public static void SetPaused(bool paused)
        {
            EngineCore.BroadcastAll("OnApplicationPause", paused, true);
            EngineCore.BroadcastAll("OnApplicationFocus", !paused, true);
        }

        /// <summary>Reads commands until quit or the end of the input, writes each one's answer and "ok" or "error: ...".</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!Application.quitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                string error;
                try { error = Execute(line, output); }
                catch (Exception e) { Debug.LogException(e); error = e.GetType().Name + ": " + e.Message; }
                output.WriteLine(error == null ? "ok" : "error: " + error);
                output.Flush();
            }
            Quit();
        }

        /// <summary>Runs one command line; null when it went well, else what went wrong.</summary>
        public static string Execute(string line, TextWriter output)
        {
            string rest;
            string cmd = NextToken(line, out rest);
            GameObject go;
            switch (cmd)
            {
                case "screen":
                    if (rest.Length == 0) { output.Write(DescribeScreen()); return null; }
                    go = FindByPath(Unquote(rest));
                    if (go == null) return "no active object at " + rest;
                    output.Write(DescribeScreen(go));
                    return null;
                case "click":
                    go = FindByPath(Unquote(rest));
                    if (go == null) return "no active object at " + rest;
                    return Click(go) ? null : "nothing took the click on " + PathOf(go);
                case "type":
                {
                    string text;
                    string path = NextToken(rest, out text);
                    go = FindByPath(path);
                    if (go == null) return "no active object at " + path;
                    if (TypeHook == null || !TypeHook(go, text)) return "no input at " + path;
                    return null;
                }
                case "send":
                {
                    string after, arg;
                    string path = NextToken(rest, out after);
                    string method = NextToken(after, out arg);
                    go = FindByPath(path);
                    if (go == null) return "no active object at " + path;
                    if (method.Length == 0) return "send needs a method name";
                    return Messages.SendText(go, method, arg.Length > 0 ? Unquote(arg) : null) ? null : "no " + method + " on " + path;
                }
                case "tap":
                {
                    string ys;
                    float x, y;
                    string xs = NextToken(rest, out ys);
                    if (!float.TryParse(xs, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
                        || !float.TryParse(ys, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
                        return "tap needs a screen point x y";
                    if (TapHook == null) return "nothing takes taps";
                    TapHook(new Vector2(x, y));
                    return null;
                }
                case "drag":
                {
                    string after, ys;
                    float dx, dy;
                    string path = NextToken(rest, out after);
                    string xs = NextToken(after, out ys);
                    if (!float.TryParse(xs, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dx)
                        || !float.TryParse(ys, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dy))
                        return "drag needs a path and a move dx dy";
                    go = FindByPath(path);
                    if (go == null) return "no active object at " + path;
                    if (DragHook == null) return "nothing takes drags";
                    return DragHook(go, new Vector2(dx, dy)) ? null : "nothing took the drag on " + PathOf(go);
                }
                case "press":
                    go = FindByPath(Unquote(rest));
                    if (go == null) return "no active object at " + rest;
                    if (PressHook == null) return "nothing takes presses";
                    return PressHook(go) ? null : "nothing took the press on " + PathOf(go);
                case "release":
                    go = null;
                    if (rest.Length > 0 && (go = FindByPath(Unquote(rest))) == null) return "no active object at " + rest;
                    if (ReleaseHook == null) return "nothing takes presses";
                    return ReleaseHook(go) ? null : "no finger held" + (go != null ? " on " + PathOf(go) : "");
                case "frames":
                {
                    int n;
                    if (!int.TryParse(rest, out n) || n < 0) return "frames needs a count";
                    RunFrames(n);
                    return null;
                }
                case "quit":
                    Application.quitRequested = true;
                    return null;
                default:
                    return "unknown command " + cmd + " (screen, click, type, send, tap, drag, press, release, frames, quit)";
            }
        }

        /// <summary>A touch on the object: the click hook (NGUI's camera) if set, else an OnClick message.</summary>
        public static bool Click(GameObject go)
        {
            if (ClickHook != null) return ClickHook(go);
            return Messages.Send(go, "OnClick", null);
        }

        // ---- Paths ----

        private static string NameInPath(GameObject go)
        {
            Transform t = go.transform;
            IList<Transform> siblings = t.parent != null ? (IList<Transform>)t.parent.m_Children : RootTransforms();
            int index = 0;
            foreach (Transform s in siblings)
            {
                if (s == t) break;
                if (s.gameObject.name == go.name) index++;
            }
            return index == 0 ? go.name : go.name + "[" + index + "]";
        }

        private static List<Transform> RootTransforms()
        {
            var list = new List<Transform>();
            foreach (GameObject r in EngineCore.Roots()) list.Add(r.transform);
            return list;
        }

        /// <summary>The object's path from its root, "/Root/Child".</summary>
        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent) parts.Insert(0, NameInPath(t.gameObject));
            return "/" + string.Join("/", parts);
        }

        /// <summary>The active object at that path (names may end in [n] for the n-th of that name).</summary>
        public static GameObject FindByPath(string path)
        {
            path = Unquote(path);
            if (path.Length == 0) return null;
            string[] parts = path.TrimStart('/').Split('/');
            IList<Transform> level = RootTransforms();
            GameObject found = null;
            foreach (string part in parts)
            {
                string name = part;
                int index = 0;
                int br = part.LastIndexOf('[');
                if (br > 0 && part.EndsWith("]") && int.TryParse(part.Substring(br + 1, part.Length - br - 2), out index)) name = part.Substring(0, br);
                else index = 0;
                found = null;
                foreach (Transform t in level)
                {
                    if (t.gameObject.name != name) continue;
                    if (index-- == 0) { found = t.gameObject; break; }
                }
                if (found == null) return null;
                level = found.transform.m_Children;
            }
            return found != null && found.activeInHierarchy ? found : null;
        }

        // ---- Screen ----

        /// <summary>Every active object by path, each with what its components describe ("path | text | text").</summary>
        public static string DescribeScreen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in EngineCore.Roots())
                if (root.activeInHierarchy) Describe(root, sb);
            return sb.ToString();
        }

        /// <summary>The same for one object and what is under it.</summary>
        public static string DescribeScreen(GameObject go)
        {
            var sb = new StringBuilder();
            if (go.activeInHierarchy) Describe(go, sb);
            return sb.ToString();
        }

        private static void Describe(GameObject go, StringBuilder sb)
        {
            // What is drawn at no size (a scale of 0 on an axis) is not on the screen, nor what is under it.
            Vector3 size = go.transform.localScale;
            if (size.x == 0f || size.y == 0f) return;
            string path = PathOf(go);
            sb.Append(path.IndexOf(' ') >= 0 ? "\"" + path + "\"" : path);
            foreach (Component c in go.m_Components.ToArray())
            {
                var d = c as IDescribe;
                var b = c as Behaviour;
                if (d == null || c.m_Destroyed || (b != null && !b.enabled)) continue;
                string text;
                try { text = d.Describe(); }
                catch (Exception e) { text = "(" + e.GetType().Name + ")"; }
                if (!string.IsNullOrEmpty(text)) sb.Append(" | ").Append(text.Replace("\n", "\\n"));
            }
            sb.Append('\n');
            foreach (Transform t in go.transform.m_Children.ToArray())
                if (t.gameObject.m_ActiveSelf && !t.gameObject.m_Destroyed) Describe(t.gameObject, sb);
        }

        // ---- Tokens ----

        private static string NextToken(string s, out string rest)
        {
            s = s.TrimStart();
            if (s.StartsWith("\""))
            {
                int end = s.IndexOf('"', 1);
                if (end > 0)
                {
                    rest = s.Substring(end + 1).Trim();
                    return s.Substring(1, end - 1);
                }
            }
            int sp = s.IndexOf(' ');
            if (sp < 0) { rest = ""; return s; }
            rest = s.Substring(sp + 1).Trim();
            return s.Substring(0, sp);
        }

        private static string Unquote(string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }
    }
}
