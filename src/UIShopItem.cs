using UnityEngine;

[CreateAssetMenu(fileName = "Shop_Item", menuName = "Zomboss/Shop_Item", order = 0)]
public class UIShopItem : ScriptableObject, ISkin 
{
    public bool unlocked = false;
    public Sprite lockedIcon;
    public Sprite unlockedIcon;
    public Vector3 iconRotation;
    public Vector3 iconScale;
    public float weight;
    public UIShopSlot usedSlot;
    public Color color = Color.white;

    public Sprite icon => unlocked ? unlockedIcon : lockedIcon;
    public bool itemSelected => usedSlot.shop.selectedItemObject == this;

    /// <summary>
    /// Also shows the lock state on the slot: its icon, background and lock cross.
    /// </summary>
    public void UnlockSkin(bool _unlocked) 
    {
        unlocked = _unlocked;
        usedSlot.icon.sprite = _unlocked ? unlockedIcon : lockedIcon;
        usedSlot.VizualizeUnlock();
        // Adds the name only once. Locking never removes it from the list.
        if(_unlocked && _unlocked != PlayerRecord.unlockedItems.Contains(name))
        {
            PlayerRecord.unlockedItems.Add(name);
        }
    }

    // Applies an owned item: it becomes the shop's selected item.
    public void Purchase() => usedSlot.shop.SelectItem(name);

    public string GetID() => name;
    public int GetSkinID() => usedSlot.id;
    public string GetSkinName() => name;
    public Sprite GetSkinIcon() => unlockedIcon;
    public GameObject GetSkinPreview() => usedSlot.preview;
}
