// Stand-in for DOTween's ease functions (DG.Tweening): Robert Penner's equations on normalised time, and AnimationCurve easing.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        private const float Pi = MathF.PI, HalfPi = MathF.PI / 2f, Overshoot = 1.70158f, Amplitude = 1.70158f, Period = 0.3f;

        // t is the elapsed fraction 0..1; the result may leave 0..1 (Back, Elastic).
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
                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(Pi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -0.5f * ((2f * t - 1f) * (2f * t - 3f) - 1f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: u = t - 1f; return u * u * u + 1f;
                case Ease.InOutCubic: if (t < 0.5f) return 4f * t * t * t; u = 2f * t - 2f; return 0.5f * (u * u * u + 2f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: u = t - 1f; return -(u * u * u * u - 1f);
                case Ease.InOutQuart: if (t < 0.5f) return 8f * t * t * t * t; u = 2f * t - 2f; return -0.5f * (u * u * u * u - 2f);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: u = t - 1f; return u * u * u * u * u + 1f;
                case Ease.InOutQuint: if (t < 0.5f) return 16f * t * t * t * t * t; u = 2f * t - 2f; return 0.5f * (u * u * u * u * u + 2f);
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? 0.5f * MathF.Pow(2f, 10f * (2f * t - 1f)) : 0.5f * (2f - MathF.Pow(2f, -10f * (2f * t - 1f)));
                case Ease.InCirc: return -(MathF.Sqrt(1f - t * t) - 1f);
                case Ease.OutCirc: u = t - 1f; return MathF.Sqrt(1f - u * u);
                case Ease.InOutCirc:
                    if (t < 0.5f) return -0.5f * (MathF.Sqrt(1f - 4f * t * t) - 1f);
                    u = 2f * t - 2f; return 0.5f * (MathF.Sqrt(1f - u * u) + 1f);
                case Ease.InElastic: return t <= 0f || t >= 1f ? t : -Elastic(t - 1f, t - 1f, Period);
                case Ease.OutElastic: return t <= 0f || t >= 1f ? t : Elastic(-t, t, Period) + 1f;
                case Ease.InOutElastic:
                    if (t <= 0f || t >= 1f) return t;
                    u = 2f * t - 1f;
                    return u < 0f ? -0.5f * Elastic(u, u, Period * 1.5f) : 0.5f * Elastic(-u, u, Period * 1.5f) + 1f;
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: u = t - 1f; return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                case Ease.InOutBack:
                    const float s = Overshoot * 1.525f;
                    if (t < 0.5f) { u = 2f * t; return 0.5f * (u * u * ((s + 1f) * u - s)); }
                    u = 2f * t - 2f; return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) * 0.5f : OutBounce(2f * t - 1f) * 0.5f + 0.5f;
                default: return -t * (t - 2f); // OutQuad, DOTween's default ease (also for Unset)
            }
        }

        // a * 2^(10 e) * sin((x - s) * 2pi / p), with the phase s from the amplitude a (> 1) and period p.
        private static float Elastic(float e, float x, float p)
        {
            float s = p / (2f * Pi) * MathF.Asin(1f / Amplitude);
            return Amplitude * MathF.Pow(2f, 10f * e) * MathF.Sin((x - s) * 2f * Pi / p);
        }

        private static float OutBounce(float t)
        {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1f / d) return k * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d; return k * t * t + 0.984375f;
        }
    }
}
