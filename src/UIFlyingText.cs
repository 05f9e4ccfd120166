/*
 * Show reuses the one label of the instance set in Awake for every amount. It resets the text,
 * full alpha and origin, then starts a rise by distance and a fade, both over duration.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// A "+amount" label that rises and fades out.
/// </summary>
public class UIFlyingText : MonoBehaviour
{
    public static UIFlyingText instance;

    public TextMeshProUGUI text;
    public float distance = 150f;
    public float duration = 1f;

    private void Awake()
    {
        instance = this;
    }

    public static void Show(int amount)
    {
        TextMeshProUGUI text = instance.text;
        // Killing both targets first keeps an earlier rise or fade from running on against the new
        // one.
        text.DOKill();
        text.rectTransform.DOKill();

        text.text = "+" + amount;
        text.alpha = 1;
        text.rectTransform.anchoredPosition = Vector2.zero;
        text.gameObject.SetActive(true);

        text.rectTransform.DOAnchorPos(new Vector2(0, instance.distance), instance.duration).SetEase(Ease.OutSine);
        text.DOFade(0, instance.duration).SetEase(Ease.InQuad);
    }
}
