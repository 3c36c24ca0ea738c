// Stand-in for UnityEngine.Time, moved on by the player loop each frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_LastReal;
        private static double s_Unscaled;
        private static double s_Scaled;
        private static float s_LevelLoad;
        private static bool s_Fixed;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; internal set; }

        public static float time
        {
            get { return (float)s_Scaled; }
        }

        public static float unscaledTime
        {
            get { return (float)s_Unscaled; }
        }

        /// <summary>Real seconds since the start; when the loop steps a fixed time, that clock instead.</summary>
        public static float realtimeSinceStartup
        {
            get { return s_Fixed ? (float)s_Unscaled : (float)s_Clock.Elapsed.TotalSeconds; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoad; }
        }

        internal static void Advance(float fixedStep)
        {
            double real = s_Clock.Elapsed.TotalSeconds;
            s_Fixed = fixedStep > 0f;
            // A positive fixedStep makes every frame last exactly that long, whatever real time
            // has passed; Unity measures the real frame time instead.
            double step = s_Fixed ? fixedStep : real - s_LastReal;
            s_LastReal = real;
            if (frameCount == 0 && !s_Fixed)
            {
                step = 0;
            }
            if (step > maximumDeltaTime)
            {
                step = maximumDeltaTime;
            }
            unscaledDeltaTime = (float)step;
            deltaTime = (float)(step * timeScale);
            smoothDeltaTime = smoothDeltaTime * 0.8f + deltaTime * 0.2f;
            s_Unscaled += step;
            s_Scaled += step * timeScale;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoad = time;
        }

        internal static void Reset()
        {
            s_Clock = Stopwatch.StartNew();
            s_LastReal = 0;
            s_Unscaled = 0;
            s_Scaled = 0;
            s_LevelLoad = 0;
            frameCount = 0;
            timeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
        }
    }
}
