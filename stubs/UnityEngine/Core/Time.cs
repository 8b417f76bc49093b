// Stand-in for the Unity engine (UnityEngine.Time): simulated clock advanced by the Host's player loop.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        // The world's clock in Unix seconds: the wall time when the process began, advanced by each frame's game time and kept across resets.
        static double clockBase = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;

        internal static double Clock
        {
            get { return clockBase + time; }
        }

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        internal static float LevelLoadTime;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - LevelLoadTime; }
        }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            unscaledTime += frameTime;
            // This counts simulated frame time and is zeroed by Reset, unlike Unity, where
            // realtimeSinceStartup is the real time elapsed since the player started and is not
            // affected by the frames' lengths.
            realtimeSinceStartup += frameTime;
            deltaTime = System.Math.Min(frameTime, maximumDeltaTime) * scale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            clockBase += time;
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            scale = 1f;
            LevelLoadTime = 0f;
        }
    }
}
