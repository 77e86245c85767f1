// Stand-in for UnityEngine: Time, deterministic (each frame is 1/60 s unscaled; the engine advances it).
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static double timeD, unscaledD, fixedD, nextFixed;
        internal static bool inFixed;
        static float dt = Step, fdt = 0.02f, scale = 1f;
        static int frames;

        public static float deltaTime => inFixed ? fdt : dt;
        public static float unscaledDeltaTime => Step;
        public static float time => (float)(inFixed ? fixedD : timeD);
        /// <summary>
        /// Counts simulated frames of 1/60 s, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float fixedTime => (float)fixedD;
        public static float fixedDeltaTime { get => fdt; set => fdt = value > 0.0001f ? value : 0.0001f; }
        public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }
        public static int frameCount => frames;

        internal static void BeginFrame() => frames++;

        internal static void Advance()
        {
            dt = Step * scale;
            timeD += dt;
            unscaledD += Step;
        }
    }
}
