// Stand-in for UnityEngine.Time (Unity cannot run here): simulated time, advanced only by the host's frames
// (EngineHost.RunFrame), so a 4-second wait costs no real time.
namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        /// <summary>Scaled time at the start of this frame, in seconds.</summary>
        public static float time => (float)EngineRuntime.ScaledTime;

        public static float unscaledTime => (float)EngineRuntime.UnscaledTime;

        /// <summary>Simulated too: the sum of the unscaled frame steps.</summary>
        public static float realtimeSinceStartup => (float)EngineRuntime.UnscaledTime;

        public static float deltaTime => EngineRuntime.DeltaTime;

        public static float unscaledDeltaTime => EngineRuntime.UnscaledDeltaTime;

        /// <summary>FixedUpdate runs once per frame here, so the fixed step is the frame step.</summary>
        public static float fixedDeltaTime
        {
            get => EngineHost.FrameStep;
            set { }
        }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        public static int frameCount => EngineRuntime.FrameCount;

        internal static void ResetScale() { _timeScale = 1f; }
    }
}
