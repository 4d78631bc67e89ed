// Stand-in for the Unity engine (UnityEngine): work finished on other threads handed back to the loop's thread between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class MainThread
    {
        private static readonly Queue<Action> posted = new Queue<Action>();

        internal static void Post(Action action)
        {
            lock (posted) posted.Enqueue(action);
        }

        internal static void RunPosted()
        {
            while (true)
            {
                Action a;
                lock (posted)
                {
                    if (posted.Count == 0) return;
                    a = posted.Dequeue();
                }
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
