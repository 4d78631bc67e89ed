// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (OnGUI is never called headless; the calls answer as with no input), the clipboard (GUIUtility, in memory), Gizmos, Handheld, TouchScreenKeyboard and Profiler.
using System;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        [Obsolete("Use KeyDown instead (UnityUpgradable) -> KeyDown", false)] keyDown = 4
    }

    public sealed class Event
    {
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }

        /// <summary>The event being handled: none outside OnGUI.</summary>
        public static Event current { get { return null; } }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public class GUI
    {
        private static string nextControlName;

        public static void SetNextControlName(string name) { nextControlName = name; }
        /// <summary>
        /// Never reports a focused control, not even one named through SetNextControlName, whose
        /// stored name is never read; Unity returns the name of the control that holds keyboard
        /// focus.
        /// </summary>
        public static string GetNameOfFocusedControl() { return ""; }
        public static void Label(Rect position, string text) { }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextField(Rect position, string text, int maxLength) { return text; }
    }

    /// <summary>The system clipboard, kept in memory headless.</summary>
    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("height", height); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
    }

    public class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public class Handheld
    {
        /// <summary>There is no screen to play a movie on: says so and answers false.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: no screen, not playing " + path);
            return false;
        }
    }

    public class TouchScreenKeyboard
    {
        public static bool visible { get { return false; } }
        public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }
    }

    public sealed class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }
    }
}
