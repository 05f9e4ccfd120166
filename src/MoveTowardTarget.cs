/*
 * Each frame, moves the object a fraction of the way toward target, equal to speed times
 * deltaTime. At speed 5 and 60 frames a second that is about 8% a frame, so it slows as it nears;
 * with no target it stays put.
 */
using UnityEngine;

public class MoveTowardTarget : MonoBehaviour
{
    public Transform target;
    public float speed = 5f;

    public void SetTarget(RectTransform newTarget)
    {
        target = newTarget;
    }

    private void Update()
    {
        if (target)
        {
            transform.position = Vector3.Lerp(transform.position, target.position, speed * Time.deltaTime);
        }
    }
}
