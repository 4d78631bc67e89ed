// Stand-in for the Unity engine (UnityEngine): Time, moved by the engine loop's fixed-step frames.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;

        /// <summary>Scaled time at the start of this frame.</summary>
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static bool inFixedTimeStep { get; internal set; }

        /// <summary>The loop's unscaled clock (frames at a fixed step), so runs repeat.</summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_TimeScale = value;
            }
        }

        private static float levelLoadTime;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * s_TimeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded() { levelLoadTime = time; }
    }
}
