/*
 * Positions one shop page at pagePosition on the x axis with its tint each time it is enabled. It
 * can also replay a staggered punch on the slots after the shop's selected index, and refresh
 * every slot's lock look.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIShopPage : MonoBehaviour 
{
    public float pagePosition;
    public List<UIShopSlot> slots;
    public TMPro.TextMeshProUGUI pageName;
    public Image pageImage;
    public Color pageColor;
    
    public void OnEnable() 
    {
        transform.localScale = new Vector3(1, 1, 1);
        (transform as RectTransform).anchoredPosition = new Vector2(pagePosition, 0);
        pageImage.color = pageColor;
    }

    // The slots after the selected one pop in turn.
    public void PopNextSlots()
    {
        UIShop shop = slots[0].shop;
        for (int i = shop.slotIndexSelected + 1; i < slots.Count; i++)
        {
            slots[i].transform.DOKill(true);
            // The delay grows with distance from the selected slot: with 10 slots, slot 2 selected
            // and a max delay of 1, slot 5 waits 0.3 s.
            slots[i].transform.DOPunchScale(Vector3.one * 0.1f, shop.pickAnimationDuration).SetDelay(shop.pickAnimationMaxDelay * (i - shop.slotIndexSelected) / slots.Count);
        }
    }

    // Shows every slot with its item's current lock state.
    public void ChangeSkinWheelSlots()
    {
        foreach (UIShopSlot slot in slots)
        {
            slot.VizualizeUnlock();
        }
    }
}
