using UnityEngine;

public static class Skins
{
    [System.Serializable]
    public class Skin
    {
        public GameObject regionHeart;
        public GameObject regionHeartShield;
    }

    public static int Price;
    public static Skin PlayerSkin = new Skin();
}
