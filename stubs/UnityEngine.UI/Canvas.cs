// Stand-in for the Unity engine's Canvas and CanvasGroup (UnityEngine): hold their values, draw nothing.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        // Set by the host (CanvasScaler would compute it in Unity); screen px per canvas unit.
        [SerializeField] private float m_ScaleFactor = 1f;

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}
