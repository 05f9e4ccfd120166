// Stand-in for Cinemachine's virtual camera (Cinemachine): holds lens and noise values, drives no camera.
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f, OrthographicSize = 10f };

        // The pipeline components live on the camera's own GameObject here.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponent<T>();
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_FrequencyGain = 1f;
    }
}
