// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip; sound plays to nowhere and says what it would play.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        private AudioClip() { }

        /// <summary>Seconds of sound (read from a WAV file's header; 0 when unknown).</summary>
        public float length { get { return m_Length; } }

        internal static AudioClip FromFile(string path, string name)
        {
            var clip = new AudioClip();
            clip.name = name;
            try
            {
                if (path.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                    using (var r = new BinaryReader(File.OpenRead(path)))
                    {
                        r.ReadBytes(12);
                        int byteRate = 0;
                        while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                        {
                            string id = new string(r.ReadChars(4));
                            int size = r.ReadInt32();
                            if (id == "fmt ") { r.ReadBytes(8); byteRate = r.ReadInt32(); r.ReadBytes(size - 12); }
                            else if (id == "data") { if (byteRate > 0) clip.m_Length = (float)size / byteRate; break; }
                            else r.ReadBytes(size);
                        }
                    }
            }
            catch (Exception) { }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_AudioClip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool playing;
        private float startedAt;

        public AudioClip clip { get { return m_AudioClip; } set { m_AudioClip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>Playing from Play until the clip's length has gone by (always, when looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (!playing || m_AudioClip == null) return false;
                return m_Loop || (Time.time - startedAt) * Math.Abs(m_Pitch) < m_AudioClip.length;
            }
        }

        public float time { get { return isPlaying && m_AudioClip.length > 0f ? ((Time.time - startedAt) * Math.Abs(m_Pitch)) % m_AudioClip.length : 0f; } }

        public void Play()
        {
            if (m_AudioClip == null) return;
            playing = true;
            startedAt = Time.time;
            Debug.Log("Audio: plays " + m_AudioClip.name + (m_Loop ? " (loop)" : "") + (m_Mute ? " (muted)" : ""));
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// volumeScale is ignored and nothing starts playing. Unity scales the one-shot by
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) Debug.Log("Audio: plays " + clip.name + " once");
        }

        public void Stop() { playing = false; }
        /// <summary>
        /// Works the same as Stop here, so time reads 0 afterwards. Unity keeps a paused source's
        /// position so UnPause can resume from it.
        /// </summary>
        public void Pause() { playing = false; }
    }
}
