using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public RectTransform handleRect;
    public float handleRange = 100f;
    [HideInInspector]
    public bool isMoving;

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
