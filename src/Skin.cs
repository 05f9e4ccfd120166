using UnityEngine;

// The player's skin: the heart regions the revive screen shows.
public class Skin : MonoBehaviour
{
    public GameObject regionHeart;
    public GameObject regionHeartShield;

    private void Awake()
    {
        Skins.PlayerSkin = this;
    }
}
