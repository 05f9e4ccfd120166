using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the canvas images in when the tween starts and out again on DoBack.
/// </summary>
public class CanvasTweenTransition : MonoBehaviour
{
    [Serializable]
    public class ColorTween
    {
        public float duration = 0.5f;
        public Dictionary<string, Image> imageTweens = new Dictionary<string, Image>();
    }

    public ColorTween colorTween;
    public Action startTween;

    // The fades are made paused; startTween plays them.
    public void StartCanvasTween()
    {
        foreach (Image image in colorTween.imageTweens.Values)
        {
            image.DOKill();
            Images.SetImageAlpha(image, 0f);
            image.DOFade(1f, colorTween.duration).Pause();
        }

        startTween?.Invoke();
    }

    public void DoBack()
    {
        foreach (Image image in colorTween.imageTweens.Values)
        {
            image.DOKill();
            image.DOFade(0f, colorTween.duration);
        }

        DOVirtual.DelayedCall(colorTween.duration, delegate ()
        {
            gameObject.SetActive(false);
        }, false);
    }
}
