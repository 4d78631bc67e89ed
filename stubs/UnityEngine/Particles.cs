// Stand-in for the Unity engine (UnityEngine): ParticleSystem and its renderer; headless, a system only keeps whether it plays and its settings.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private float m_StartSize = 1f;
        [SerializeField] private float m_StartSpeed = 5f;
        [SerializeField] private float m_GravityModifier;
        private bool playing;
        private bool paused;
        private float startedAt;

        public float duration { get { return m_Duration; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        [Obsolete("startSize property is deprecated. Use main.startSize instead.")]
        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
        [Obsolete("startSpeed property is deprecated. Use main.startSpeed instead.")]
        public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }
        [Obsolete("gravityModifier property is deprecated. Use main.gravityModifier instead.")]
        public float gravityModifier { get { return m_GravityModifier; } set { m_GravityModifier = value; } }

        /// <summary>From Play until its duration has gone by (always, when looping).</summary>
        public bool isPlaying { get { return playing && !paused && (m_Loop || Time.time - startedAt < m_Duration); } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !isPlaying && !paused; } }

        private System.Collections.Generic.IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) { yield return this; yield break; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) yield return p;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (!p.paused || !p.playing) p.startedAt = Time.time;
                p.playing = true;
                p.paused = false;
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.playing = false; p.paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.playing) p.paused = true; }
        public void Clear() { Clear(true); }
        /// <summary>
        /// Does nothing, because no particles exist here; Unity removes every live particle.
        /// </summary>
        public void Clear(bool withChildren) { }
        /// <summary>
        /// Returns just isPlaying here; Unity also returns true while emitted particles are still
        /// alive after the system has stopped.
        /// </summary>
        public bool IsAlive() { return isPlaying; }

        /// <summary>Moves the system t seconds on (it plays from there, paused, as Unity leaves it).</summary>
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.startedAt = (restart || !p.playing ? Time.time : p.startedAt) - t;
                p.playing = true;
                p.paused = true;
            }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        [SerializeField] private float m_CameraVelocityScale;
        [SerializeField] private float m_LengthScale = 2f;
        [SerializeField] private float m_VelocityScale;

        public float cameraVelocityScale { get { return m_CameraVelocityScale; } set { m_CameraVelocityScale = value; } }
        public float lengthScale { get { return m_LengthScale; } set { m_LengthScale = value; } }
        public float velocityScale { get { return m_VelocityScale; } set { m_VelocityScale = value; } }
    }
}
