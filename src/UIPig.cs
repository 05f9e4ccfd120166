/*
 * Piggy-bank variant of UIGift that reports "giftpig" as its screen name, turns off its explosion
 * in TreasureLogic and can start the PlayWithBall animation.
 */
using UnityEngine.UI;
using DG.Tweening;
using Extensions.HelperFunctions;
using UnityEngine;
using Gley.MasterAudio;

public class UIPig : UIGift
{
    public GameObject giftExplosion;

    public void Start()
    {
        
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override string GetScreenName()
    {
        return "giftpig";
    }

    public override void TreasureLogic()
    {
        giftExplosion.SetActive(false);
    }

    public override void OpenGift(bool success)
    {
    }

    public void Disable(bool instant)
    {
        // Hides the same way whatever instant is.
        Hide();
    }

    public void LetPigPlayWithBall()
    {
        giftAnimator.SetTrigger("PlayWithBall");
    }
}
