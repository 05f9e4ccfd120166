// Stand-in for LeanTween (global namespace): moveLocal and scale on a GameObject, run by the DOTween stand-in's engine.
using DG.Tweening;
using UnityEngine;

public enum LeanTweenType { easeInCirc, animationCurve }

public class LTDescr
{
    internal readonly Tween tween;

    internal LTDescr(Tween tween) { this.tween = tween.SetEase(Ease.Linear); }

    // animationCurve without a curve set moves linearly.
    public LTDescr setEase(LeanTweenType easeType)
    {
        tween.SetEase(easeType == LeanTweenType.easeInCirc ? Ease.InCirc : Ease.Linear);
        return this;
    }
}

public static class LeanTween
{
    // Like LeanTween, the tweens follow scaled time; the target is the GameObject.
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return new LTDescr(DOTween.To(() => t.localPosition, v => t.localPosition = v, to, time).SetTarget(gameObject));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return new LTDescr(DOTween.To(() => t.localScale, v => t.localScale = v, to, time).SetTarget(gameObject));
    }
}
