// Stand-in for the Unity engine (UnityEngine): AsyncOperation, what a coroutine waits on until a load is done.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_Done;

        internal AsyncOperation() { }

        /// <summary>An operation finished at once (the stand-in loads from disk synchronously).</summary>
        internal AsyncOperation(bool done) { m_Done = done; }

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        internal void SetDone()
        {
            if (m_Done) return;
            m_Done = true;
        }
    }
}
