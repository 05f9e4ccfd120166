// Stand-in for the Unity engine's Time (UnityEngine): clocks advanced by EngineLoop (1/60 s a frame).
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow, fixedNow, levelLoadAt;
        internal static bool inFixed;
        static float scale = 1f;

        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        public static float deltaTime => inFixed ? fixedDeltaTime : (float)EngineLoop.FrameTime * scale;
        public static float unscaledDeltaTime => (float)EngineLoop.FrameTime;
        public static float time => (float)(inFixed ? fixedNow : now);
        public static float unscaledTime => (float)unscaledNow;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad => (float)(now - levelLoadAt);

        internal static void Advance()
        {
            frameCount++;
            unscaledNow += EngineLoop.FrameTime;
            now += EngineLoop.FrameTime * scale;
        }

        internal static void ResetClock()
        {
            now = unscaledNow = fixedNow = levelLoadAt = 0;
            inFixed = false;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
