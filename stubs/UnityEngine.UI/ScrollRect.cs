// Stand-in for Unity UI's ScrollRect (UnityEngine.UI): holds its settings, scrolls nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private bool m_Horizontal = true;

        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
    }
}
