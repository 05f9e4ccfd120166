/*
 * Represents one slot of a shop page. Awake fills the slot from its item, showing locked visuals
 * and the highlight state. A pointer press selects the slot and unselects every slot on the page.
 * An unlocked item then changes the skin and re-highlights after 0.5 s; a locked one opens the
 * shop's price box. The ISkin members forward to the item, except the id and preview.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class UIShopSlot : MonoBehaviour, IPointerDownHandler, ISkin
{
    public UIShopItem item;
    public bool selected;

    public UIShopPage page;
    public UIShop shop;

    public Image icon;
    public Image background;
    public Image highlight;
    public Image lockedImage;
    public Image curtain;
    public GameObject preview;

    private Tween highlightTween;

    /// <summary>
    /// The slot's position in its page's slots list, or -1 if it is absent.
    /// </summary>
    public int id => page.slots.IndexOf(this);

    void Awake()
    {
        InitalizeSlot(item);
    }

    // The delayed highlight must not run on a destroyed slot.
    void OnDestroy()
    {
        highlightTween.Kill();
    }

    public void InitalizeSlot(UIShopItem fill)
    {
        item = fill;
        // Gives the item a link back to the slot that shows it.
        item.usedSlot = this;
        icon.sprite = item.icon;
        icon.color = item.color;

        // Only locked items change sprites here; unlocked slots keep their current sprites.
        // VizualizeUnlock sets both cases.
        if (!item.unlocked)
        {
            background.sprite = shop.lockedSlot;
            highlight.sprite = shop.lockedSlotHighlight;
            lockedImage.gameObject.SetActive(true);
            lockedImage.sprite = shop.lockedCrossSprite;
        }

        if (item.itemSelected)
            HighlightSlot();
        else
            Unselect();
    }

    public void HighlightSlot()
    {
        // An opaque page colour is used as it is; a translucent one is multiplied by
        // ColourUtils.backgroundHighlight.
        if (page.pageColor.a >= 1)
            highlight.color = page.pageColor;
        else
            highlight.color = page.pageColor * ColourUtils.backgroundHighlight;
        // Stops any fade started by Unselect so the two alpha changes do not overlap.
        StopAllCoroutines();
        StartCoroutine(GeneralUtils.ChangeAlpha(highlight, 0.8f * highlight.color.a, 0.5f));
    }

    public void VizualizeUnlock()
    {
        if (item.unlocked)
        {
            background.sprite = shop.normalSlot;
            highlight.sprite = shop.normalSlotHighlight;

            lockedImage.gameObject.SetActive(false);
        }
        else
        {
            background.sprite = shop.lockedSlot;
            highlight.sprite = shop.lockedSlotHighlight;

            lockedImage.gameObject.SetActive(true);
            lockedImage.sprite = shop.lockedCrossSprite;
        }

        // The icon is fully opaque for unlocked items and 0.7 alpha for locked ones.
        Images.SetImageAlpha(icon, item.unlocked ? 1 : 0.7f);
    }

    public void Unselect()
    {
        selected = false;
        if (Application.isPlaying)
            StartCoroutine(GeneralUtils.ChangeAlpha(highlight, 0.8f * highlight.material.color.a, 0.4f));
        else
            Images.SetImageAlpha(highlight, 0.8f * highlight.material.color.a);

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        DOTween.Kill("GradientBreathe");
        Select();

        // Every slot, this one included, goes through Unselect. The index of the slot holding this
        // item is stored on the shop.
        for (int i = 0; i < page.slots.Count; i++)
        {
            page.slots[i].Unselect();
            if (page.slots[i].item == item)
                shop.slotIndexSelected = i;
        }

        if (item.unlocked)
        {
            // Only the skins shop purchases the item on click.
            if(shop.type == Type.SKINS)
                item.Purchase();

            page.PopNextSlots();
            page.ChangeSkinWheelSlots();
            shop.ChangeSkin(false);
            shop.audio.Slot(0);

            // Stored in highlightTween so OnDestroy can kill it before it fires on a destroyed
            // slot.
            highlightTween = DOVirtual.DelayedCall(0.5f, () =>
            {
                HighlightSlot();
            });
                        
        }
        else
        {
            shop.audio.SlotLocked(0);
            // For a locked item, the shop keeps this slot so the price box can set itself up for
            // it.
            shop.selectedSlot = this;
            shop.priceBox.Setup();
            shop.priceBox.TweenStart();
        }
    }

    public void Select()
    {
        selected = true;
        highlight.color = item.color * 1.0f;
    }

    public void ExitShop()
    {
        GetComponent<Image>().raycastTarget = false;
    }

    public string GetID() => item.GetID();
    public int GetSkinID() => id;
    public string GetSkinName() => item.GetSkinName();
    public Sprite GetSkinIcon() => item.GetSkinIcon();
    public GameObject GetSkinPreview() => preview;
}
