// Stand-in for TextMesh Pro's text components (TMPro): TMP_Text and TextMeshProUGUI hold text and colour, no mesh.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected bool m_overrideHtmlColors;

        public virtual string text { get => m_text; set => m_text = value; }
        public bool overrideColorTags { get => m_overrideHtmlColors; set => m_overrideHtmlColors = value; }

        // The alpha of the text colour.
        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }

        // No mesh to rebuild.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
