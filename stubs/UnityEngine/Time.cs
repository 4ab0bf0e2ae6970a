// Stand-in for the engine's clocks: Time.time and the frame deltas are simulated (Engine.frameTime a
// frame), realtimeSinceStartup is the real clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();

        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }

        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }

        public static float fixedTime
        {
            get { return time; }
        }

        /// <summary>
        /// This is just the frame's deltaTime and can't be set, unlike Unity's separate, settable
        /// fixed step.
        /// </summary>
        public static float fixedDeltaTime
        {
            get { return deltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            unscaledTime += seconds;
            time += deltaTime;
        }
    }
}
