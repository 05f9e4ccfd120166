using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public RectTransform handleRect;
    public float handleRange = 100f;
    [HideInInspector]
    public bool isMoving;

    // The handle's offset from the centre, 1 at handleRange.
    public Vector3 Direction => (handleRect.position - transform.position) / handleRange;

    // The handle follows the pointer, no further than handleRange from the joystick's centre.
    public void OnDrag(PointerEventData eventData)
    {
        isMoving = true;
        Vector3 offset = (Vector3)eventData.position - transform.position;
        handleRect.position = transform.position + Vector3.ClampMagnitude(offset, handleRange);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isMoving = false;
        handleRect.position = transform.position;
    }
}
