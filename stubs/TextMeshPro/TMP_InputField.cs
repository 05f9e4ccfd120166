// Stand-in for TextMesh Pro's TMP_InputField (TMPro): holds its text; the host types by setting text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
