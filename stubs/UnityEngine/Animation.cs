// Stand-in for the Unity engine (UnityEngine): Animator, Animation, clips, events and curves; headless, a state runs on the loop's clock
// and raises its clip's events (those of its controller's clip of the state's name, the first clip for the default state) as it passes them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An asset of script data (the base of StateMachineBehaviour).</summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Cloner.CreateInstance(type); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    /// <summary>A script on an animator state; called by the animator's state machine (none headless).</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;

        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_FullPath; }
        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        [Obsolete("Use AnimatorStateInfo.fullPathHash instead.")]
        public int nameHash { get { return m_FullPath; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
    }

    /// <summary>An animator's controller asset: its clips, the first that of the default state.</summary>
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        public AnimationClip[] animationClips { get { return m_AnimationClips; } }
    }

    /// <summary>
    /// Keeps the state the game sets: parameters and the playing state per layer. A state lasts one second
    /// (there are no clips to measure), its normalized time moving with the loop's clock and the speed.
    /// Once rebound or played, the base layer's clip raises its events on the animator's object as its time
    /// passes them.
    /// </summary>
    public class Animator : Behaviour
    {
        private const float StateLength = 1f;
        private static readonly List<Animator> started = new List<Animator>();

        [SerializeField] private RuntimeAnimatorController m_Controller;
        private float raisedTo;

        private sealed class Layer
        {
            public int state;
            public float seconds;
        }

        private readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private float syncedAt = float.NaN;
        private float m_Speed = 1f;
        private bool playback;

        public float speed { get { Sync(); return m_Speed; } set { Sync(); m_Speed = value; } }

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        private void Started()
        {
            raisedTo = LayerAt(0).seconds;
            if (!started.Contains(this)) started.Add(this);
        }

        /// <summary>Each frame: the events of the base layer's clip whose time the layer passed since the last frame.</summary>
        internal static void RaiseEvents()
        {
            foreach (Animator a in started.ToArray())
            {
                if (a == null) { started.Remove(a); continue; }
                if (a.m_Controller == null || !a.enabled || !a.gameObject.activeInHierarchy) continue;
                a.Sync();
                Layer l = a.LayerAt(0);
                float from = a.raisedTo, to = l.seconds;
                a.raisedTo = to;
                AnimationClip clip = null;
                foreach (AnimationClip c in a.m_Controller.animationClips)
                    if (c != null && (StringToHash(c.name) == l.state || l.state == 0 && clip == null)) clip = c;
                if (clip == null) continue;
                // Events are compared with the layer's running seconds, which never wrap to the
                // clip's length, so a looping state raises each event only on its first pass;
                // Unity raises them again on every loop and on every weighted layer, not only the
                // base layer.
                foreach (AnimationEvent e in clip.events)
                    if (e.time >= from && e.time < to) Messages.Send(a.gameObject, e.functionName, e);
            }
        }

        /// <summary>The hash Unity uses for state and parameter names (CRC-32 of the name).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        /// <summary>Moves the layers' time up to the loop's clock.</summary>
        private void Sync()
        {
            float now = Time.time;
            if (!float.IsNaN(syncedAt) && enabled && !playback && gameObject != null && gameObject.activeInHierarchy)
                foreach (Layer l in layers.Values) l.seconds += (now - syncedAt) * m_Speed;
            syncedAt = now;
        }

        /// <summary>
        /// A negative layer, such as the -1 the shorter Play overloads pass, always means the base
        /// layer here, whereas Unity with -1 plays the first state of that name on any layer.
        /// </summary>
        private Layer LayerAt(int index)
        {
            if (index < 0) index = 0;
            Layer l;
            if (!layers.TryGetValue(index, out l)) { l = new Layer(); layers[index] = l; }
            return l;
        }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            Sync();
            Layer l = LayerAt(layer);
            bool same = l.state == stateNameHash;
            l.state = stateNameHash;
            if (!float.IsNegativeInfinity(normalizedTime)) l.seconds = normalizedTime * StateLength;
            else if (!same) l.seconds = 0f;
            Started();
        }

        /// <summary>
        /// The transition duration is ignored: the state changes at once and starts from time 0,
        /// where Unity blends the two states over the duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer, 0f); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// fixedTime is read as seconds of the fixed one-second state, and the duration is ignored
        /// as in CrossFade.
        /// </summary>
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer, float fixedTime) { Play(StringToHash(stateName), layer, fixedTime / StateLength); }

        /// <summary>Any state named is there: the controller is not loaded headless.</summary>
        public bool HasState(int layerIndex, int stateID) { return true; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            Layer l = LayerAt(layerIndex);
            // Both hashes are the hash of the name given to Play, while Unity's full path hash
            // covers the layer and state path, so IsName with a full path such as "Base
            // Layer.Idle" does not match here.
            return new AnimatorStateInfo { m_FullPath = l.state, m_Name = l.state, m_NormalizedTime = l.seconds / StateLength, m_Length = StateLength };
        }

        /// <summary>
        /// Any name is stored, and an unknown name or one set with another type reads as 0 or
        /// false, without the warning Unity logs for a parameter its controller lacks.
        /// </summary>
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is float ? (float)v : 0f; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is bool && (bool)v; }
        /// <summary>
        /// The trigger stays set until ResetTrigger, because no transition consumes it as one does
        /// in Unity.
        /// </summary>
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { parameters.Remove(StringToHash(name)); }

        /// <summary>Moves the animator by deltaTime now.</summary>
        public void Update(float deltaTime)
        {
            Sync();
            foreach (Layer l in layers.Values) l.seconds += deltaTime * m_Speed;
        }

        /// <summary>Back to the default state, parameters cleared.</summary>
        public void Rebind()
        {
            layers.Clear();
            parameters.Clear();
            syncedAt = Time.time;
            Started();
        }

        /// <summary>
        /// Playback here only freezes the layers' time; no recorded frames are replayed as in
        /// Unity's playback mode.
        /// </summary>
        public void StartPlayback() { Sync(); playback = true; }
        public void StopPlayback() { Sync(); playback = false; }

        [Obsolete("Animator.Stop is deprecated; use Animator.enabled = false.")]
        public void Stop() { Sync(); playback = true; }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8
    }

    public sealed class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private WrapMode m_WrapMode;
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];

        public AnimationClip() { }

        /// <summary>
        /// Unity's AnimationClip.length is read-only; this stub also lets it be set.
        /// </summary>
        public float length { get { return m_Length; } set { m_Length = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public AnimationEvent[] events { get { return (AnimationEvent[])m_Events.Clone(); } set { m_Events = value != null ? (AnimationEvent[])value.Clone() : new AnimationEvent[0]; } }
    }

    /// <summary>A clip's playing state on an Animation component.</summary>
    public sealed class AnimationState
    {
        internal AnimationClip clip;

        /// <summary>
        /// time and speed are only stored: nothing advances time while the clip plays and isPlaying
        /// never reads speed, unlike Unity.
        /// </summary>
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }
    }

    /// <summary>The legacy animation component: plays its clips on the loop's clock.</summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField] private WrapMode m_WrapMode;
        private AnimationClip playing;
        private float playStart;

        private readonly Dictionary<AnimationClip, AnimationState> states = new Dictionary<AnimationClip, AnimationState>();

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }

        /// <summary>The state of the clip of that name, or null when the component has no such clip.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationClip c = GetClip(name);
                if (c == null) return null;
                AnimationState s;
                if (!states.TryGetValue(c, out s)) { s = new AnimationState { clip = c }; states[c] = s; }
                return s;
            }
        }

        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        public bool isPlaying
        {
            get
            {
                if (playing == null) return false;
                WrapMode w = playing.wrapMode != WrapMode.Default ? playing.wrapMode : m_WrapMode;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
                return Time.time - playStart < playing.length;
            }
        }

        public bool IsPlaying(string name) { return isPlaying && playing.name == name; }

        public AnimationClip GetClip(string name)
        {
            if (m_Animation != null && m_Animation.name == name) return m_Animation;
            foreach (AnimationClip c in m_Animations) if (c != null && c.name == name) return c;
            return null;
        }

        public bool Play() { return Start(m_Animation); }
        /// <summary>
        /// The PlayMode is ignored; only one clip plays at a time, so starting one always replaces
        /// the last.
        /// </summary>
        public bool Play(PlayMode mode) { return Start(m_Animation); }
        public bool Play(string animation) { return Start(GetClip(animation)); }
        public bool Play(string animation, PlayMode mode) { return Start(GetClip(animation)); }
        /// <summary>
        /// fadeLength is ignored and the clip switches at once, where Unity fades over that length.
        /// </summary>
        public void CrossFade(string animation) { Start(GetClip(animation)); }
        public void CrossFade(string animation, float fadeLength) { Start(GetClip(animation)); }

        private bool Start(AnimationClip c)
        {
            if (c == null) return false;
            playing = c;
            playStart = Time.time;
            return true;
        }

        public void Stop() { playing = null; }
        public void Stop(string name) { if (playing != null && playing.name == name) playing = null; }
    }

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public string functionName { get; set; } = "";
        public float time { get; set; }
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    /// <summary>A curve of keys, evaluated with Hermite interpolation between them (clamped outside).</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Curve.Clone(); }
            set
            {
                m_Curve = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
                Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_Curve.Length; } }

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }
}
