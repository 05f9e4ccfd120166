/*
 * Finish screen whose collect button fades in and out through a CanvasGroup. Show goes to
 * ShowScreen, and CloseFinish turns off the confetti before hiding.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Extensions.HelperFunctions;

public class UIFinish : UIScreen
{
    public Button collectButton;
    public CanvasGroup collectButtonGroup;
    public GameObject confetti;
    public TextMeshProUGUI headerText, collectedText, likesText, clientName;
    public RawImage avatar;
    public RectTransform heart, clientRect, progressRect;
    public TextMeshProUGUI sliderText;
    public Slider unlockSlider;
    public Image unlockToolImage;
    public UIUnlock itemUnlock;
    public TextMeshProUGUI nextToolText;

    Sequence sequence;
    int moneys;

    bool openTool;
    int[] points;
    int totalPassed;
    bool rateUsAvailable = false;

    public void Reset()
    {

    }

    public override void Show()
    {
        ShowScreen();
    }

    public void ShowScreen()
    {
        
    }

    public void Complete()
    {
        
    }

    public void CloseFinish()
    {
        confetti.SetActive(false);
        Hide();
    }

    public void CloseFinishButton()
    {
        // Killing the tweens first stops a pending NextFinishPopup fade from bringing the button
        // back; it is then invisible and takes no clicks.
        collectButtonGroup.DOKill();
        collectButtonGroup.alpha = 0;
        collectButtonGroup.interactable = false;
        collectButtonGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Brings in the collect button, the finish screen's next step after a popup.
    /// </summary>
    public void NextFinishPopup(int delay)
    {
        collectButtonGroup.DOKill();
        // Clicks are accepted at once, before the delayed fade finishes, so the button can be
        // pressed while still transparent.
        collectButtonGroup.interactable = true;
        collectButtonGroup.blocksRaycasts = true;
        collectButtonGroup.DOFade(1, 0.3f).SetDelay(delay);
    }
}
