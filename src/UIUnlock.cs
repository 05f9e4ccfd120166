/*
 * Shows a gift screen for an unlocked item with its name. OnEnable and Reset are overridden to do
 * nothing, and Close runs the close callback before hiding.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class UIUnlock : UIGift
{
    public TextMeshProUGUI giftName;

    private Tween closeTween;

    public override void OnEnable()
    {
        
    }

    public override void Reset()
    {
        
    }

    public void InitializeGift(GameObject unlockPreview, string itemName, string headerText = "")
    {
        base.Initialize(unlockPreview, headerText);

        giftName.text = itemName;

    }

    public override void Close()
    {

            if (onGiftClose != null)
                onGiftClose.Invoke();

            Hide();

    }
}
