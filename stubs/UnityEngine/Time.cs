// Stand-in for Unity's Time (UnityEngine): advanced by PlayerLoop by a fixed 1/60 s per frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        static double s_time, s_unscaled;
        internal static float s_deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => s_deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Defaults to the 1/60 s frame step, while Unity's default fixed timestep is 0.02 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Step;
        public static float time => (float)s_time;
        public static float unscaledTime => (float)s_unscaled;
        public static float realtimeSinceStartup => (float)s_unscaled;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Step;
            s_deltaTime = Step * timeScale;
            s_unscaled = frameCount / 60.0;
            s_time += (double)Step * timeScale;
        }
        internal static void Reset()
        {
            s_time = s_unscaled = 0; s_deltaTime = unscaledDeltaTime = 0; frameCount = 0;
            timeScale = 1f; fixedDeltaTime = Step;
        }
    }
}
