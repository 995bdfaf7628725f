// Stand-in for Unity's Time: the host steps frames with a fixed step; timeScale 0 pauses scaled time.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Both follow the host's frame step, unlike Unity's fixed-update interval and wall clock.
        /// </summary>
        public static float fixedUnscaledDeltaTime => unscaledDeltaTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            deltaTime = time = unscaledDeltaTime = unscaledTime = 0;
            timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }
}
