// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (DG.Tweening): chained settings, callbacks and control.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The settings write straight into the tween's fields and return the same tween for chaining,
    /// with no null or active check, whereas DOTween's settings leave a null or inactive tween
    /// unchanged.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { if (curve != null) t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.startupDone) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (!t.startupDone) t.isRelative = isRelative; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Play, Complete, Restart and IsPlaying dereference the tween, so a null tween throws
        /// here, whereas DOTween logs a warning and returns; only Pause and Kill pass null through.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.playing) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);

        // To the end (no effect with infinite loops): OnComplete fires, auto-kill applies.
        public static void Complete(this Tween t)
        {
            if (t.active && t.LoopCount >= 0) { t.delayElapsed = t.delay; t.Goto(t.FullDuration); }
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!t.active) return;
            t.Rewind(includeDelay);
            t.Play();
        }

        public static bool IsPlaying(this Tween t) => t.active && t.playing;
    }
}
