// Stand-in for Unity's Time (the engine is not rebuilt): game and unscaled time advanced by the host's frames.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Not smoothed here: this is just the frame's deltaTime, where Unity averages it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// Equal to time here; Unity steps fixedTime by fixedDeltaTime.
        /// </summary>
        public static float fixedTime => time;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeSinceLevelLoad => time - s_LevelLoadTime;
        // Real time as the frames give it (the host's frames are the clock), so runs are repeatable.
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep => false;
        static float s_LevelLoadTime;

        /// <summary>
        /// deltaTime is not capped at maximumDeltaTime here, unlike in Unity.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded() => s_LevelLoadTime = time;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            s_LevelLoadTime = 0f;
        }
    }
}
