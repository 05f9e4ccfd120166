/*
 * Static, writable tuning values for coin tweens: a start height and power, a 0.6 second duration
 * with an InBack ease, and a punch scale of 0.2 on each axis over 0.3 seconds.
 */
using DG.Tweening;
using UnityEngine;

public static class CoinsManager
{
    public static float startY = 0f;
    public static float startYPow = 1f;
    public static float endTime = 0.6f;
    public static Ease ease = Ease.InBack;
    public static Vector3 punchScaleValue = new Vector3(0.2f, 0.2f, 0.2f);
    public static float punchScaleTime = 0.3f;
}
