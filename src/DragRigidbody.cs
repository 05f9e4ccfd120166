using UnityEngine;

/// <summary>
/// Lets the player drag this body with the pointer: pressed on its collider, it is pulled toward the
/// pointer at the depth it was grabbed.
/// </summary>
public class DragRigidbody : MonoBehaviour
{
    public float pull = 10f;

    private bool dragging;
    private float depth;

    private void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Input.GetMouseButtonDown(0) && Physics.Raycast(ray, out RaycastHit hit) && hit.transform == transform)
        {
            dragging = true;
            depth = hit.distance;
        }

        if (!Input.GetMouseButton(0))
            dragging = false;

        if (dragging)
        {
            Rigidbody body = GetComponent<Rigidbody>();
            body.velocity = (ray.GetPoint(depth) - transform.position) * pull;
        }
    }
}
