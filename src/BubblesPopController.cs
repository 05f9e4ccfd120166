/*
 * Gives scene-wide access through singleTon, which Awake sets, to one bubble object, and shows
 * that bubble with a pop-in.
 */
using DG.Tweening;
using UnityEngine;

public class BubblesPopController : MonoBehaviour
{
    public static BubblesPopController singleTon;
    public GameObject bubble;

    private void Awake()
    {
        singleTon = this;
    }

    // The bubble pops up from nothing.
    public void ShowBubble()
    {
        bubble.SetActive(true);
        // The scale is reset before the tween, so each call replays the pop even if the bubble is
        // already showing.
        bubble.transform.localScale = Vector3.zero;
        bubble.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }
}
