/*
 * A player part that hops along arcs and can be reset. Reload kills the tweens on the transform,
 * which is the target of Jump's tween. It then restores the local position recorded in Awake, unit
 * scale and levitation, and reactivates the part.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerPart : MonoBehaviour
{
    public bool belt;

    private Vector3 startPosition;

    private void Awake()
    {
        startPosition = transform.localPosition;
    }

    public bool GetBelt()
    {
        return belt;
    }

    // A levitating part is held in place; a falling one is left to physics.
    public void ChangeMode(PartMode newMode)
    {
        if (TryGetComponent(out Rigidbody body))
        {
            body.isKinematic = newMode == PartMode.Levitate;
        }
    }

    public PlayerPart MoveParts()
    {
        return this;
    }

    public Tween Jump(Vector3 end, float power, int jumps, float duration)
    {
        Vector3 start = transform.position;
        return DOVirtual.Float(0f, 1f, duration, t =>
        {
            // With jumps 2 and t 0.25 the sine is 1, so the part is power above the straight line;
            // at t 0.5 and 1 it touches down.
            transform.position = Vector3.Lerp(start, end, t) + Vector3.up * power * Mathf.Abs(Mathf.Sin(t * jumps * Mathf.PI));
        }).SetTarget(transform);
    }

    public void Reload()
    {
        transform.DOKill();
        transform.localPosition = startPosition;
        transform.localScale = Vector3.one;
        ChangeMode(PartMode.Levitate);
        gameObject.SetActive(true);
    }
}
