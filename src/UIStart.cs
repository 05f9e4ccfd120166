/*
 * Drives the start screen. On start it hides the no-ads button if that purchase is stored in
 * PlayerPrefs, and it shows the player name in the day text. It hands start-button animation to
 * UICustomization.Current and runs a one-shot countdown whose display and end callback come from a
 * DOTween tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIStart : UIScreen
{
    // Configuration

    public UIProgress characterProgress;
    public Button startButton;
    public Button noAdsbutton;
    public CanvasGroup noAdsbuttonCanvas;
    public TextMeshProUGUI textDay;
    public TextMeshProUGUI currentProgressDay;
    public TextMeshProUGUI nextProgressDay;
    public CanvasGroup timerCanvas;
    public TextMeshProUGUI timer;
    public TMP_InputField nameField;

    // Implementation

    private void Start()
    {
        // The key defaults to 0, so the button stays visible until "noAds" is stored as exactly 1.
        if (PlayerPrefs.GetInt("noAds", 0) == 1)
            noAdsbuttonCanvas.gameObject.SetActive(false);
    }

    public void HideNoAdsButton()
    {
        // Neither method changes alpha: a canvas faded out to 0 is left as it is by both.
        if (noAdsbuttonCanvas == null || noAdsbuttonCanvas.alpha == 0f) return;

        noAdsbuttonCanvas.gameObject.SetActive(false);
    }
    public void ShowNoAdsButton()
    {
        if (noAdsbuttonCanvas == null || noAdsbuttonCanvas.alpha == 0f) return;
        noAdsbuttonCanvas.gameObject.SetActive(true);
    }

    public void SetUsername(string username)
    {
        if (textDay != null)
            textDay.text = username;
    }

    public void StopButtonAnimation()
    {
        UICustomization.Current.StopButtonAnimation(startButton);
    }

    public void RunButtonAnimation()
    {
        UICustomization.Current.RunButtonAnimation(startButton);
    }

    /// <summary>
    /// The time is in whole seconds. The label is preset to the full value, so 125 shows "02:05"
    /// during the one-second delay before the countdown starts.
    /// </summary>
    public void RunTimer(int time, UnityAction onTimerEnd)
    {
        if (timerCanvas != null)
            timerCanvas.DOFade(1f, 0.25f).Play();

        if (timer != null)
            timer.text = (time / 60).ToString("00") + ":" + (time % 60).ToString("00");

        // The value runs linearly from time down to 0 over time seconds. CeilToInt rounds up, so
        // 124.3 still reads "02:05", and "00:00" only appears as the tween finishes.
        DOTween.To( x => {
                if (timer != null)
                {
                    int seconds = Mathf.CeilToInt(x);
                    timer.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
                }
            }, time, 0f, time ).SetDelay(1f).SetEase(Ease.Linear).OnComplete(
            () => { 
                if (onTimerEnd != null)
                    onTimerEnd();
            }
        ).Play();
    }

    public void OnDestroy()
    {
        // Stops tweens on the start button so they don't keep animating it after this object is
        // destroyed.
        startButton.DOKill();
    }

}
