// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of what a coroutine can yield.</summary>
    public class YieldInstruction { }

    /// <summary>A running coroutine; yield it to wait until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal Coroutine waitingOn;          // a nested coroutine this one waits for
        internal object waitFor;               // the current yield value
        internal float resumeAt;               // for WaitForSeconds (scaled or unscaled time)
        internal bool realtime;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
        public WaitForFixedUpdate() { }
    }

    /// <summary>A yield instruction that waits while <see cref="keepWaiting"/> is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_WaitUntil;
        public WaitForSecondsRealtime(float time) { m_WaitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    /// <summary>The engine's coroutine scheduler: resumes each coroutine at the point of the frame its yield names.</summary>
    internal static class Coroutines
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner == null || owner.gameObject == null || !owner.gameObject.IsLive)
            {
                string n = owner != null && (object)owner.m_GameObject != null ? owner.m_GameObject.name : "?";
                Debug.LogError("Coroutine couldn't be started because the the game object '" + n + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            running.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            if (co.done) return;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, co.owner);
                more = false;
            }
            if (!more) { Finish(co); return; }
            object y = co.routine.Current;
            co.waitFor = y;
            co.waitingOn = null;
            var secs = y as WaitForSeconds;
            if (secs != null) { co.resumeAt = Time.time + secs.m_Seconds; co.realtime = false; return; }
            var nested = y as IEnumerator;
            if (nested != null && !(y is CustomYieldInstruction))
            {
                var child = new Coroutine { owner = co.owner, routine = nested };
                running.Add(child);
                co.waitingOn = child;
                Step(child);
                return;
            }
            var other = y as Coroutine;
            if (other != null) co.waitingOn = other;
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
        }

        /// <summary>Whether the coroutine may go on at this point of the frame.</summary>
        private static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.waitFor;
            // A coroutine waiting on another goes on only in an Update pass after that one is
            // done. If the other one ends during this frame's pass, the waiting one resumes in the
            // next frame. In Unity, the waiting coroutine goes on at once when the other one ends.
            if (co.waitingOn != null) return phase == Phase.Update && co.waitingOn.done;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (y is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
            if (phase != Phase.Update) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time >= co.resumeAt;
            var custom = y as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            var op = y as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over at this point of the frame.</summary>
        internal static void Run(Phase phase)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || co.owner.gameObject == null || !co.owner.gameObject.IsLive) { Finish(co); continue; }
                bool ready;
                try { ready = Ready(co, phase); }
                catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); continue; }
                if (ready) Step(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running.ToArray())
                if (co.owner == owner && co.routine == routine) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null) return;
            if (routine.owner == owner) Finish(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in running.ToArray())
                if (co.owner == owner && co.methodName == methodName) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
                if ((object)co.owner == owner) Finish(co);
        }

        /// <summary>Stops the coroutines of every script on the game object (it went inactive or was destroyed).</summary>
        internal static void StopAllOn(GameObject go)
        {
            foreach (Coroutine co in running.ToArray())
                if ((object)co.owner != null && (object)co.owner.m_GameObject == go) Finish(co);
        }

        internal static void Clear() { running.Clear(); }
    }

    /// <summary>The engine's Invoke / InvokeRepeating timers.</summary>
    internal static class Invoker
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
            public bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            entries.Add(new Entry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries)
                if ((object)e.owner == owner && (method == null || e.method == method)) e.cancelled = true;
            entries.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries)
                if (!e.cancelled && (object)e.owner == owner && (method == null || e.method == method)) return true;
            return false;
        }

        /// <summary>Calls what is due (an Invoke of a script on an inactive game object waits).</summary>
        internal static void Run()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner == null) { e.cancelled = true; continue; }
                if (Time.time < e.at) continue;
                if (!e.owner.gameObject.IsLive) continue;
                if (e.repeat > 0f) e.at += e.repeat; else e.cancelled = true;
                Messages.Invoke(e.owner, e.method);
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Clear() { entries.Clear(); }
    }
}
