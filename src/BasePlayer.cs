/*
 * Any running tween on the transform is killed, the scale is set to zero, and it then grows back
 * to one over 0.3 seconds, overshooting slightly at the end.
 */
using DG.Tweening;
using UnityEngine;

public class BasePlayer : MonoBehaviour
{
    // Pops in from nothing.
    public void Materialize()
    {
        transform.DOKill();
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.3f).SetEase(Ease.OutBack);
    }
}
