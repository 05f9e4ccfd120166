/*
 * Animates the Cinemachine virtual camera on the same object with DOTween, shaking it by tweening
 * the Perlin noise frequency gain and zooming by tweening the lens orthographic size or field of
 * view. Awake publishes the static instance other scripts call through.
 */
using UnityEngine;
using Cinemachine;
using DG.Tweening;
using Sirenix.OdinInspector;

[RequireComponent(typeof(CinemachineVirtualCamera))]
public class CameraMan : MonoBehaviour
{
    public static CameraMan instance;
    public static Camera mainCamera;

    private Vector3 cameraOffset;
    private Vector3 cameraDamp;
    private Vector3 cameraRefDamp;

    private float zoomOffset;
    private float smoothOffset;
    private float dampOffset;

    private void Awake()
    {
        instance = this;
    }

    public void UpdateCamera(Vector3 moveDirection, Vector3 currentPosition, float offsetMagnitude = 5f)
    {
    }

    public void ShakeCamera(float strength, float duration, int vibrato = 10)
    {
        var cam = GetComponent<CinemachineVirtualCamera>();
        var noise = cam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

        // Gain rises to strength over half the duration, holds, and falls to zero from the full
        // duration on; with duration 1 the shake ramps up by 0.5 s and ends at 1.5 s.
        DOTween.To(() => noise.m_FrequencyGain, x => noise.m_FrequencyGain = x, strength, duration / 2);

        DOVirtual.DelayedCall(duration, () =>
        {
            DOTween.To(() => noise.m_FrequencyGain, x => noise.m_FrequencyGain = x, 0, duration / 2);
        });
    }

    public void ZoomCamera(float currentZoom, float speed, float maxZoom, bool orthographic = true)
    {
        var cam = GetComponent<CinemachineVirtualCamera>();

        if (orthographic)
        {
            // Both lens tweens run a fixed 0.5 s from the lens's present value toward maxZoom.
            DOTween.To(() => cam.m_Lens.OrthographicSize, x => cam.m_Lens.OrthographicSize = x, maxZoom, .5f);
        }
        else
        {
            DOTween.To(() => cam.m_Lens.FieldOfView, x => cam.m_Lens.FieldOfView = x, maxZoom, .5f);
        }
    }

    public void ResetZoom(float zoom, bool orthographic = true)
    {
        var cam = GetComponent<CinemachineVirtualCamera>();

        if (orthographic)
        {
            // Same 0.5 s tween as ZoomCamera, toward the given zoom.
            DOTween.To(() => cam.m_Lens.OrthographicSize, x => cam.m_Lens.OrthographicSize = x, zoom, .5f);
        }
        else
        {
            DOTween.To(() => cam.m_Lens.FieldOfView, x => cam.m_Lens.FieldOfView = x, zoom, .5f);
        }
    }

    public void ResetCamera(Vector3 currentPosition)
    {
    }
}
