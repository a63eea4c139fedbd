// Stand-in for UnityEngine.Time (plain C#, no Unity): a fixed 1/60 s frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 60f;
        static float s_timeScale = 1f;

        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0 ? 0 : value; } }
        public static float deltaTime { get { return FrameSeconds * s_timeScale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get { return FrameSeconds; } }
        /// <summary>
        /// Setting is ignored and the value follows the scaled frame step, while in Unity it is a
        /// stored physics step that the setter changes.
        /// </summary>
        public static float fixedDeltaTime { get { return deltaTime; } set { } }
        public static float fixedUnscaledDeltaTime { get { return FrameSeconds; } }
        public static float time { get; private set; }
        public static float fixedTime { get { return time; } }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Counts simulated 1/60 s frames, not wall-clock time as Unity's does.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - s_levelLoadTime; } }
        public static int frameCount { get; private set; }
        static float s_levelLoadTime;

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += FrameSeconds;
        }
        internal static void SceneLoaded() { s_levelLoadTime = time; }
        internal static void Reset()
        {
            frameCount = 0; time = 0; unscaledTime = 0; s_levelLoadTime = 0; s_timeScale = 1f;
        }
    }
}
