// Stand-in for Unity UI's Shadow and Outline mesh effects (UnityEngine.UI): components to toggle, no effect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
    }

    public class Outline : Shadow
    {
    }
}
