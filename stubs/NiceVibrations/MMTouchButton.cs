// Stand-in for MoreMountains Nice Vibrations' demo touch button (MoreMountains.NiceVibrations): holds its interactable flag.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public class MMTouchButton : MonoBehaviour
    {
        public bool Interactable = true;

        public void SetButtonInteractable(bool status)
        {
            Interactable = status;
        }
    }
}
