/*
 * Coroutine that moves a UI graphic's alpha linearly from its current value toward a target, one
 * step per frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class GeneralUtils
{
    // Fades the graphic's alpha to the value over the duration.
    public static IEnumerator ChangeAlpha(Graphic graphic, float alpha, float duration)
    {
        float start = graphic.color.a;
        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            Images.SetImageAlpha(graphic, Mathf.Lerp(start, alpha, time / duration));
            yield return null;
        }
        // The loop ends before time reaches duration, so this lands the exact target; a zero
        // duration skips the loop and sets it at once.
        Images.SetImageAlpha(graphic, alpha);
    }
}
