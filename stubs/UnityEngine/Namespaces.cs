// Stand-in for the Unity engine (UnityEngine): the small parts of the engine's other namespaces (Events, EventSystems, Serialization, Assertions, SocialPlatforms, Playables, UI) that files import.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A list of listeners called in the order they were added.</summary>
    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The base of the uGUI event handler interfaces (the game uses NGUI's events instead).</summary>
    public interface IEventSystemHandler { }
}

namespace UnityEngine.Serialization
{
    /// <summary>Names a field's earlier serialized name; the stand-in reads no serialized data, so it only marks.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        private readonly string m_oldName;
        public FormerlySerializedAsAttribute(string oldName) { m_oldName = oldName; }
        public string oldName { get { return m_oldName; } }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Assertions that log a failure (as Unity's do when raiseExceptions is off).</summary>
    public static class Assert
    {
        public static bool raiseExceptions = false;

        private static void Fail(string message)
        {
            if (raiseExceptions) throw new Exception("Assertion failed. " + message);
            Debug.LogError("Assertion failed. " + message);
        }

        public static void IsTrue(bool condition) { if (!condition) Fail("Value was False"); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail(message); }
        public static void IsFalse(bool condition) { if (condition) Fail("Value was True"); }
        public static void IsNotNull(object value) { if (value == null || (value is Object && (Object)value == null)) Fail("Value was Null"); }
        public static void IsNull(object value) { if (!(value == null || (value is Object && (Object)value == null))) Fail("Value was not Null"); }
        public static void AreEqual<T>(T expected, T actual) { if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A player's profile on a social platform; there is none headless.</summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    /// <summary>Plays a timeline: headless, it keeps whether it plays and its time on the loop's clock.</summary>
    public class PlayableDirector : Behaviour
    {
        private bool playing;
        private float startedAt;

        public PlayState state { get { return playing ? PlayState.Playing : PlayState.Paused; } }
        public double time { get { return playing ? Time.time - startedAt : 0.0; } }
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The base of uGUI's drawn elements (the game draws with NGUI); it keeps a colour.</summary>
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
