// Stand-in for DOTween's ease functions (DG.Tweening): Robert Penner's equations on normalised time, and AnimationCurve easing.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        private const float Pi = MathF.PI, HalfPi = MathF.PI / 2f, Overshoot = 1.70158f;

        // t is the elapsed fraction 0..1; the result may leave 0..1 (Back).
        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null)
            {
                float len = curve.length > 0 ? curve[curve.length - 1].time : 1f;
                return curve.Evaluate(t * len);
            }
            float u;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(Pi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.InCirc: return -(MathF.Sqrt(1f - t * t) - 1f);
                case Ease.OutCirc: u = t - 1f; return MathF.Sqrt(1f - u * u);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: u = t - 1f; return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                default: return -t * (t - 2f); // OutQuad, DOTween's default ease (also for Unset)
            }
        }
    }
}
