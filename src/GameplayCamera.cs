using UnityEngine;

/// <summary>
/// The gameplay camera: zoom is its field of view, with aim support it looks at the aim target,
/// and while rotating it turns around the world up axis.
/// </summary>
public class GameplayCamera : MonoBehaviour
{
    public static GameplayCamera instance;

    public Camera cam;
    public Transform aimTarget;
    public float zoom = 11f;
    public bool supportAim = true;
    public bool startRotating = true;
    public float rotationSpeed = 10f;

    private void Awake()
    {
        instance = this;
    }

    public void SetZoom(float zoom)
    {
        this.zoom = zoom;
    }

    public void SetPOV(bool supportAim)
    {
        this.supportAim = supportAim;
    }

    public void Update()
    {
        cam.fieldOfView = zoom;

        if (supportAim && aimTarget != null)
            transform.LookAt(aimTarget);

        if (startRotating)
            transform.Rotate(0f, rotationSpeed * Time.deltaTime, 0f, Space.World);
    }
}
