/*
 * A UIGift subclass that overrides the reset, treasure, open, close and availability hooks, and
 * its IsAvailable always returns false.
 */
using TMPro;
using UnityEngine;

public class UIExposedGift : UIGift
{
    private Color previousColor;
    private bool opened;

    public override void Reset()
    {
    }

    public override void TreasureLogic()
    {
    }

    public override void OpenGiftTreasure()
    {
    }

    public override void Close()
    {
    }

    public override bool IsAvailable()
    {
        return false;
    }
}
