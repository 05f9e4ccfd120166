/*
 * Exposes the last Awake instance and its serialized temple info, a chest list that FindChest
 * indexes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPlayer : MonoBehaviour
{
    public static UIPlayer Instance;

    public TempleInfo templeInfo;

    void Awake()
    {
        Instance = this;
    }

    [System.Serializable]
    public class TempleInfo
    {
        public List<UIShopItem> chests = new List<UIShopItem>();

        // An index outside the list gives the nearest chest.
        public ISkin FindChest(int index)
        {
            // With three chests, index 5 gives chests[2] and -1 gives chests[0].
            return chests[Mathf.Clamp(index, 0, chests.Count - 1)];
        }
    }
}
