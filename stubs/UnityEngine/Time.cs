// Stand-in for UnityEngine.Time: a simulated clock that the frame loop advances by a fixed frame length (scaled by timeScale),
// with FixedUpdate steps of fixedDeltaTime; realtimeSinceStartup is the unscaled simulated clock.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static double s_Time, s_UnscaledTime, s_FixedTime, s_LevelLoadTime;
        static float s_DeltaTime, s_UnscaledDeltaTime;
        static int s_FrameCount;
        static float s_TimeScale = 1f;
        static bool s_InFixed;

        public static float time => s_InFixed ? (float)s_FixedTime : (float)s_Time;
        public static double timeAsDouble => s_InFixed ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static double unscaledTimeAsDouble => s_UnscaledTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedTime => (float)s_FixedTime;
        public static double fixedTimeAsDouble => s_FixedTime;
        public static float fixedUnscaledTime => (float)s_FixedTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// This stub gives the last frame's scaled delta with no smoothing, unlike Unity, which
        /// smooths deltaTime over recent frames.
        /// </summary>
        public static float smoothDeltaTime => s_DeltaTime;
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static double realtimeSinceStartupAsDouble => s_UnscaledTime;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        public static int frameCount => s_FrameCount;
        public static bool inFixedTimeStep => s_InFixed;
        /// <summary>
        /// captureFramerate is stored but ignored in this stub: BeginFrame takes the frame length
        /// it is given, while Unity fixes each frame's step at 1/captureFramerate when it is set.
        /// </summary>
        public static int captureFramerate { get; set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                if (value < 0f) throw new ArgumentException("Time.timeScale is out of range; it must be 0 or more.");
                s_TimeScale = value;
            }
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_InFixed = false;
        }

        internal static void BeginFrame(float unscaledDelta)
        {
            s_UnscaledDeltaTime = unscaledDelta;
            s_UnscaledTime += unscaledDelta;
            s_DeltaTime = Math.Min(unscaledDelta, maximumDeltaTime) * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static bool NextFixedStep()
        {
            if (s_FixedTime + fixedDeltaTime > s_Time + 1e-9) return false;
            s_FixedTime += fixedDeltaTime;
            s_InFixed = true;
            return true;
        }

        internal static void EndFixedStep() => s_InFixed = false;

        internal static void EndFrame() => s_FrameCount++;

        internal static void OnLevelLoaded() => s_LevelLoadTime = s_Time;
    }
}
