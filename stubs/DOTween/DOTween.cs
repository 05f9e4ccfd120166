// Stand-in for DOTween's DOTween and DOVirtual (DG.Tweening): creation, control by target or id, and the update driven by EngineLoop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening.Core;
using UnityEngine;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

#pragma warning disable CA2255 // the hook into EngineLoop is meant to run at load
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Hook()
        {
            EngineLoop.TweenStep += Step;
            EngineLoop.Resetting += () => { foreach (Tween t in tweens) t.active = false; tweens.Clear(); };
        }

        // Root tweens advance after LateUpdate by the frame's scaled or unscaled delta (none while it
        // is 0). A tween starts at time 0: one made before this step (in Update, a coroutine or by the
        // host) advances by the whole delta here; one made inside this step (in a tween callback)
        // waits for the next frame.
        internal static void Step(float scaled, float unscaled)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                float dt = t.isIndependentUpdate ? unscaled : scaled;
                if (dt <= 0f) continue;
                try { t.Update(dt); }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    t.Kill(false);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        // Safe mode: an error in a callback is reported (EngineLoop.Exceptions, log) and the tween goes on;
        // an error in a getter or setter kills the tween.
        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        internal static V4 V(float x) => new V4(x, 0f, 0f, 0f);
        internal static V4 V(Vector3 v) => new V4(v.x, v.y, v.z, 0f);
        internal static V4 V(Color c) => new V4(c.r, c.g, c.b, c.a);
        internal static Vector3 V3(V4 v) => new Vector3(v.X, v.Y, v.Z);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new Tweener(() => V(getter()), v => setter(v.X), V(endValue), duration, null);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new Tweener(() => V(getter()), v => setter((int)Math.Round(v.X)), V(endValue), duration, null);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new Tweener(() => V(getter()), v => setter(V3(v)), V(endValue), duration, null);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new Tweener(() => V(getter()), v => setter(new Color(v.X, v.Y, v.Z, v.W)), V(endValue), duration, null);

        // Virtual tween: calls setter with the value going from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => new Tweener(() => V(startValue), v => setter(v.X), V(endValue), duration, null);

        public static Sequence Sequence() => new Sequence();

        // The operations by target or id act on root tweens (nested ones follow their Sequence).
        private static int Each(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (targetOrId != null && !Equals(t.target, targetOrId) && !Equals(t.id, targetOrId)) continue;
                action(t);
                n++;
            }
            return n;
        }

        public static int Kill(object targetOrId, bool complete = false) => targetOrId == null ? 0 : Each(targetOrId, t => t.Kill(complete));
        public static int Complete(object targetOrId, bool withCallbacks = false) => Each(targetOrId, t => t.Complete());
        public static int Play(object targetOrId) => Each(targetOrId, t => t.Play());
        public static int Restart(object targetOrId, bool includeDelay = true) => Each(targetOrId, t => t.Restart(includeDelay));
    }

    public static class DOVirtual
    {
        // A Sequence holding one interval whose step end fires the callback (so SetLoops repeats it).
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence().AppendInterval(delay);
            s.onStepComplete = callback;
            s.isIndependentUpdate = ignoreTimeScale;
            return s;
        }

        public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => DOTween.To(x => DOTween.Fire(() => onVirtualUpdate(x)), from, to, duration);

        public static Tween Int(int from, int to, float duration, TweenCallback<int> onVirtualUpdate)
        {
            int value = from;
            return DOTween.To(() => value, x => { value = x; DOTween.Fire(() => onVirtualUpdate(x)); }, to, duration);
        }
    }
}
