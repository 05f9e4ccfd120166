using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPerfectButton : MonoBehaviour
{
    public float blinkDuration;

    public float flashStartTime;
    public float flashDuration;
    public float flashFade;

    public float scaleStartTime;
    public float scaleDuration;
    public float scale;

    public float delay;

    public Image flare, flash; //Used to create a blink animation
    public Sprite normalButton, disabledButton; //The type of buttons in the composition
    public TextMeshProUGUI buttonText; // The display text
    public Button button;

    public bool playOnAwake;
    public bool isPlaying = false; //To check if the animation is ready to play

    private Vector3 lastScale = new Vector3();
    private Sequence sequence;

    public string itemId = "-1"; //The store product the button sells, "-1" for none
    public int categoryId; //The shop category of that product
    public bool purchased; //Set once that product is owned
    public bool interactable { get => button.interactable; set => button.interactable = value; }

    /// <summary>
    /// Without playOnAwake, the object is deactivated if it carries a PerfectScreen.
    /// </summary>
    public void Awake()
    {
        lastScale = transform.localScale;
        if (playOnAwake)
            Play();
        else if (GetComponent<PerfectScreen>() != null)
        {
            GetComponent<PerfectScreen>().gameObject.SetActive(false);
        }
    }

    //Play the main animation
    public void Play()
    {
     Restart();
    }

    //Stop by killing the current tween
    public void Stop()
    {
        // Killing the previous sequence keeps two animations from running at once.
        if (sequence != null)
            sequence.Kill();

        // The scale is reset to lastScale, the scale the button woke with, only while isPlaying is
        // false.
        if (!isPlaying)
        {
            gameObject.transform.localScale = lastScale;
        }
    }

    public void Restart()
    {
        Stop();

        // One blink: the flare fades in and out over blinkDuration, the flash and the scale rise and
        // fall from their start times, then the button rests for delay before the next blink.
        sequence = DOTween.Sequence();
        sequence.Append(flare.DOFade(1, blinkDuration / 2).SetLoops(2, LoopType.Yoyo));
        sequence.Insert(flashStartTime, flash.DOFade(flashFade, flashDuration).SetLoops(2, LoopType.Yoyo));
        sequence.Insert(scaleStartTime, transform.DOScale(lastScale * scale, scaleDuration).SetLoops(2, LoopType.Yoyo));
        sequence.AppendInterval(delay);
        sequence.SetLoops(-1);
    }

    //Make the button usable again, with its normal look and animation
    public void Unlock()
    {
        button.interactable = true;
        button.GetComponent<Image>().sprite = normalButton;
        Play();
    }
}
