// Part of the Unity engine stand-in: the simulated clock, advanced only by the frame loop (UnityEngine.StandIn.Player).
namespace UnityEngine
{
    public static class Time
    {
        internal static double clock, unscaledClock, levelLoadClock;

        public static float time => (float)clock;
        public static double timeAsDouble => clock;
        public static float deltaTime { get; private set; }
        /// <summary>
        /// It simply equals deltaTime in this stub, unlike Unity, which smooths it over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledTime => (float)unscaledClock;
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)unscaledClock;
        public static float timeSinceLevelLoad => (float)(clock - levelLoadClock);
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            unscaledClock += frameTime;
            deltaTime = frameTime * timeScale;
            clock += deltaTime;
        }

        internal static void Reset()
        {
            clock = unscaledClock = levelLoadClock = 0;
            deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
