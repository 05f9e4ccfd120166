// Stand-in for DOTween's shortcut extensions (DG.Tweening): DO* on Transform, RectTransform, UI graphics, CanvasGroup and Slider.
using System;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Make(object target, Func<V4> get, Action<V4> set, V4 end, float duration)
            => new Tweener(get, set, end, duration, target);

        private static V4 V(float x) => DOTween.V(x);
        private static V4 V(Vector3 v) => DOTween.V(v);
        private static Vector3 V3(V4 v) => DOTween.V3(v);

        // A tween of the eased fraction 0..1; `startup` captures what `apply` needs when the tween starts.
        private static Tweener Fraction(object target, float duration, Action startup, Action<float> apply)
        {
            Tweener t = Make(target, () => V4.Zero, v => apply(v.X), V4.UnitX, duration);
            t.startupHook = startup;
            return t;
        }

        // Transform
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => Make(t, () => V(t.position), v => t.position = V3(v), V(endValue), duration);

        /// <summary>
        /// snapping is ignored here and in DOMove, DOLocalMove, DOLocalMoveY, DOShakePosition,
        /// DOAnchorPos and DOAnchorPosX, where DOTween rounds the values to whole numbers; only
        /// DOValue below honours it.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => Make(t, () => V(t.position.x), v => { Vector3 p = t.position; p.x = v.X; t.position = p; }, V(endValue), duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => Make(t, () => V(t.localPosition), v => t.localPosition = V3(v), V(endValue), duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => Make(t, () => V(t.localPosition.y), v => { Vector3 p = t.localPosition; p.y = v.X; t.localPosition = p; }, V(endValue), duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => Make(t, () => V(t.localScale), v => t.localScale = V3(v), V(endValue), duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, endValue, duration, mode, false);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(t, endValue, duration, mode, true);

        // Euler angles are tweened and applied with Quaternion.Euler. Fast takes the shortest way on each
        // axis (unless relative); LocalAxisAdd turns the start rotation by the tweened angles.
        private static Tweener Rotate(Transform t, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            // Any mode besides Fast and LocalAxisAdd tweens absolute euler angles with no
            // shortest-way step, as DOTween's FastBeyond360 does. This is unlike DOTween's
            // WorldAxisAdd, which adds rotation around world axes.
            bool add = mode == RotateMode.LocalAxisAdd;
            Quaternion from = Quaternion.identity;
            Tweener tw = null;
            tw = Make(t, () => add ? V4.Zero : V(local ? t.localEulerAngles : t.eulerAngles), v =>
            {
                Quaternion q = Quaternion.Euler(V3(v));
                if (add) q = from * q;
                if (local) t.localRotation = q; else t.rotation = q;
            }, V(endValue), duration);
            tw.startupHook = () =>
            {
                from = local ? t.localRotation : t.rotation;
                if (mode != RotateMode.Fast || tw.isRelative) return;
                V4 c = tw.change;
                c.X = Shortest(c.X); c.Y = Shortest(c.Y); c.Z = Shortest(c.Z);
                tw.change = c;
                tw.to = tw.start + c;
            };
            return tw;
        }

        private static float Shortest(float d)
        {
            d %= 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            return Fraction(t, duration, () => from = t.rotation, e => t.rotation = Quaternion.SlerpUnclamped(from, endValue, e));
        }

        // Punch: from the start value out to start + punch and back, each swing smaller, ending on the start value.
        // elasticity 1 swings as far to the other side, 0 only back to the start.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            Vector3[] path = new Vector3[n + 1];
            for (int k = 1; k < n; k++)
            {
                float amp = (float)(n - k) / (n - 1);
                path[k] = k % 2 == 1 ? punch * amp : punch * (-amp * Mathf.Clamp01(elasticity));
            }
            return Path(t, duration, path, () => t.localScale, v => t.localScale = v);
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => t.DOShakeScale(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);

        public static Tweener DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Path(t, duration, ShakePath(duration, strength, vibrato, randomness, fadeOut), () => t.localScale, v => t.localScale = v);

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => Path(t, duration, ShakePath(duration, strength, vibrato, randomness, fadeOut), () => t.localPosition, v => t.localPosition = v);

        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3[] path = ShakePath(duration, strength, vibrato, randomness, fadeOut);
            Quaternion from = Quaternion.identity;
            return Fraction(t, duration, () => from = t.localRotation, e => t.localRotation = from * Quaternion.Euler(Along(path, e)));
        }

        // Offsets that swing to the other side each step, turned by up to `randomness` degrees, shrinking
        // to zero when fadeOut is set; the last one is zero, so the shake ends on the start value.
        private static Vector3[] ShakePath(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            Vector3[] path = new Vector3[n + 1];
            Vector3 dir = UnityEngine.Random.onUnitSphere;
            for (int k = 1; k < n; k++)
            {
                float r = Mathf.Clamp(randomness, 0f, 180f);
                dir = Quaternion.Euler(UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r), UnityEngine.Random.Range(-r, r)) * -dir;
                float amp = fadeOut ? (float)(n - k) / (n - 1) : 1f;
                path[k] = new Vector3(dir.x * strength.x, dir.y * strength.y, dir.z * strength.z) * amp;
            }
            return path;
        }

        private static Tweener Path(Transform t, float duration, Vector3[] path, Func<Vector3> get, Action<Vector3> set)
        {
            Vector3 from = Vector3.zero;
            return Fraction(t, duration, () => from = get(), e => set(from + Along(path, e)));
        }

        // The point at fraction e of a path of equal-time segments.
        private static Vector3 Along(Vector3[] path, float e)
        {
            int segments = path.Length - 1;
            float f = Mathf.Clamp01(e) * segments;
            int i = Math.Min((int)f, segments - 1);
            return Vector3.LerpUnclamped(path[i], path[i + 1], f - i);
        }

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
            => Make(t, () => V(t.anchoredPosition), v => t.anchoredPosition = new Vector2(v.X, v.Y), V(endValue), duration);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
            => Make(t, () => V(t.anchoredPosition.x), v => t.anchoredPosition = new Vector2(v.X, t.anchoredPosition.y), V(endValue), duration);

        // UI
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => Make(g, () => V(g.color.a), v => { Color c = g.color; c.a = v.X; g.color = c; }, V(endValue), duration);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
            => Make(g, () => DOTween.V(g.color), v => g.color = new Color(v.X, v.Y, v.Z, v.W), DOTween.V(endValue), duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
            => Make(g, () => V(g.alpha), v => g.alpha = v.X, V(endValue), duration);

        public static Tweener DOValue(this Slider s, float endValue, float duration, bool snapping = false)
            => Make(s, () => V(s.value), v => s.value = snapping ? Mathf.Round(v.X) : v.X, V(endValue), duration);

        // Control by target
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
        public static int DORestart(this Component target, bool includeDelay = true) => DOTween.Restart(target, includeDelay);
        public static int DOPlay(this Component target) => DOTween.Play(target);
    }
}
