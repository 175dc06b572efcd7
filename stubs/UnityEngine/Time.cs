// Stand-in for UnityEngine.Time (Unity engine): simulated clock, 1/60 s per frame scaled by timeScale.
namespace UnityEngine
{
    public static partial class Time
    {
        internal const float FrameLength = 1f / 60f;
        internal static double s_Time, s_Unscaled, s_FixedTime, s_LevelLoadTime;
        internal static float s_Delta = FrameLength, s_TimeScale = 1f, s_FixedDelta = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixed;

        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static double timeAsDouble => s_InFixed ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
        /// <summary>
        /// This is always 1/60 s, and realtimeSinceStartup grows only through Advance. Unity
        /// measures wall-clock time for both.
        /// </summary>
        public static float unscaledDeltaTime => FrameLength;
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static double realtimeSinceStartupAsDouble => s_Unscaled;
        public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = value; }
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        public static int frameCount => s_FrameCount;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }

        internal static void Advance()
        {
            s_FrameCount++;
            s_Delta = FrameLength * s_TimeScale;
            s_Time += s_Delta;
            s_Unscaled += FrameLength;
        }

        internal static bool NextFixedStep()
        {
            if (s_FixedTime + s_FixedDelta > s_Time + 1e-6) return false;
            s_FixedTime += s_FixedDelta;
            return true;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoadTime = 0;
            s_Delta = FrameLength; s_TimeScale = 1f; s_FixedDelta = 0.02f; s_FrameCount = 0; s_InFixed = false;
        }
    }
}
