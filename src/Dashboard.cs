using UnityEngine;

// The home screen; its "Skins_Animator" plays when a skin is unlocked.
public class Dashboard : MonoBehaviour
{
}
