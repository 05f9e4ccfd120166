/*
 * Declares the treasure table and the Unity UI references for a fortune wheel panel and a separate
 * treasure reveal panel. The public methods are entry points for opening the wheel, spinning it,
 * awarding a treasure and closing either panel. The two private coroutine methods take a duration
 * in seconds as their only input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIFortuneWheel : MonoBehaviour
{
    /// <summary>
    /// Serializable lets Unity show and save each entry of the treasures list in the Inspector.
    /// Without it, the list would not appear there and would not keep its values.
    /// </summary>
    [Serializable]
    public class WheelTreasure
    {
        public string treasureName;
        public float chance;
        public Vector2 angle;
        public Sprite icon;
        public Sprite treasureBackground;
        public int count;
    }

    public List<WheelTreasure> treasures;
    public CanvasGroup fortuneWheelGroup;
    public RectTransform wheelRect;
    public RectTransform wheelText;
    public RectTransform wheel;
    public RectTransform rays;
    public RectTransform arrow;
    public Transform[] arrowTargets;
    public UIPerfectButton spinButton;
    public UIPerfectButton freeSpinButton;
    public AnimationCurve spinWheelCurve;
    public TextMeshProUGUI noThanksButton;
    public int spinsCount;
    public float spinDuration;
    public CanvasGroup treasureGroup;
    public RectTransform treasureRect;
    public RectTransform treasureRays;
    public RectTransform treasureInfo;
    public string banned;
    public Image treasureIcon;
    public Image treasureBackground;
    public TextMeshProUGUI treasureText;
    /// <summary>
    /// Both counters are private and not marked for serialization, so Unity does not save them with
    /// the component. They start at zero on every instance.
    /// </summary>
    private int spinsComplete;
    private float rotationDamp;

    private void Start()
    {
    }

    public void OpenWheelNotInstant()
    {
    }

    public void OpenWheel()
    {
    }

    public void SpinWheel()
    {
    }

    private IEnumerator TapticCoroutine(float duration)
    {
        return null;
    }

    private IEnumerator ArrowCoroutine(float duration)
    {
        return null;
    }

    public void GiveTreasure(WheelTreasure winTreasure)
    {
    }

    public void CloseTreasure()
    {
    }

    public void CloseWheel()
    {
    }
}
