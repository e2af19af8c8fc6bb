// Stand-in for the Unity engine: Time. Each frame is 1/30 s times timeScale; nothing waits in real time.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameTime = 1f / 30f;
        internal static bool inFixedStep;
        static float scaledDelta;
        /// <summary>
        /// Inside a fixed step, time keeps the frame's value; Unity gives fixedTime there instead.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime => FrameTime;

        internal static void BeginFrame()
        {
            frameCount++;
            scaledDelta = FrameTime * timeScale;
            time += scaledDelta;
            unscaledTime += FrameTime;
        }
        internal static void Reset() { time = unscaledTime = 0f; frameCount = 0; timeScale = 1f; scaledDelta = 0f; }
    }
}
