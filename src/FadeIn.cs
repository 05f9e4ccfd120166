/*
 * Fades the CanvasGroup, which RequireComponent guarantees, from 0 to 1 over duration seconds.
 * Killing earlier tweens first keeps two fades from fighting.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class FadeIn : MonoBehaviour
{
    public float duration = 0.25f;

    public void Play()
    {
        var group = GetComponent<CanvasGroup>();
        group.DOKill();
        group.alpha = 0;
        group.DOFade(1, duration);
    }
}
