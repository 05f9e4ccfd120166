using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared look of the UI: the pulse that calls attention to a button.
/// </summary>
public class UICustomization : MonoBehaviour
{
    public static UICustomization Current;

    public float buttonScale = 1.1f;
    public float buttonDuration = 0.5f;

    private void Awake()
    {
        Current = this;
    }

    // The pulse is a tween on the button, so DOKill on the button stops it.
    public void RunButtonAnimation(Button button)
    {
        StopButtonAnimation(button);
        button.transform.DOScale(buttonScale, buttonDuration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetTarget(button);
    }

    public void StopButtonAnimation(Button button)
    {
        button.DOKill();
        button.transform.localScale = Vector3.one;
    }
}
