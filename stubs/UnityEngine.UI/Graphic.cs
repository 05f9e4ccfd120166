// Stand-in for Unity UI's Graphic and MaskableGraphic (UnityEngine.UI): colour, material and raycast flag, no drawing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        // Like Unity: without an assigned material the shared default UI material (white) is returned.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultGraphicMaterial;
            set => m_Material = value;
        }

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultMaterial == null)
                    s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_DefaultMaterial;
            }
        }

        // RequireComponent gives every UI object a RectTransform, as in Unity.
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
