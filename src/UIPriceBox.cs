using DG.Tweening;
using UnityEngine;

// The box a locked slot opens: its page's price and the purchase buttons.
public class UIPriceBox : MonoBehaviour
{
    public UIShop shop;

    public void Setup()
    {
        shop.selectedItemObject = shop.selectedSlot.item;
        shop.Previews(shop.selectedSlot);
    }

    public void TweenStart()
    {
        transform.DOKill(true);
        transform.DOPunchScale(Vector3.one * 0.1f, 0.3f);
    }
}
