using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class GeneralUtils
{
    // Fades the graphic's alpha to the value over the duration.
    public static IEnumerator ChangeAlpha(Graphic graphic, float alpha, float duration)
    {
        float start = graphic.color.a;
        Color color;
        for (float time = 0; time < duration; time += Time.deltaTime)
        {
            color = graphic.color;
            color.a = Mathf.Lerp(start, alpha, time / duration);
            graphic.color = color;
            yield return null;
        }
        color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }
}
