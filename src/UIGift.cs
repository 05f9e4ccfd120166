/*
 * A base popup for gifts that holds the UI, animation and effect references, plus virtual hooks
 * for subclasses to override. Initialize puts a copy of a preview object under
 * treasurePreviewHolder and fades the group in with DOTween. Hide stops that fade, makes the group
 * invisible and non-interactive, and destroys the copy.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIGift : MonoBehaviour
{
    public CanvasGroup group;
    public TextMeshProUGUI header;
    public CanvasGroup buttonCanvas;
    public UIPerfectButton adButton;
    public TextMeshProUGUI noThanks;
    public GameObject gift;
    public Animator giftAnimator;
    public ParticleSystem openGiftFX;
    public ParticleSystem itemFX;
    public CanvasGroup treasureCanvas;
    public Image treasureIcon;
    public Image RubiesIcon;
    public CanvasGroup rubiesCountGroup;
    public RectTransform rays;
    public TextMeshProUGUI rubiesText;
    public TextMeshProUGUI treasureNameText;
    public CanvasGroup treasureTextCanvas;
    public bool treasurePreview;
    public Transform treasurePreviewHolder;
    public ISkin bestTreasure;
    public int moneysCount;
    public float showDelay;
    public GameObject temporalTreasurePreview;
    public UnityEvent onGiftClose;

    public virtual void OnEnable()
    {
    }

    public virtual bool IsAvailable()
    {
        return false;
    }

    public virtual string GetScreenName()
    {
        return null;
    }

    public virtual void Reset()
    {
    }

    public virtual void InitializeGift(string headerText = "")
    {
    }

    public virtual void TreasureLogic()
    {
    }

    public void WatchAD()
    {
    }

    public virtual void OpenGift(bool success)
    {
    }

    public virtual void OpenGiftTreasure()
    {
    }

    public virtual void Close()
    {
    }

    /// <summary>
    /// Shows the gift with a copy of preview; an empty header keeps the one set in the scene.
    /// </summary>
    public void Initialize(GameObject preview, string headerText)
    {
        // Only the latest copy is kept in this field, so Hide destroys just that one. Each
        // Initialize should therefore be paired with a Hide.
        temporalTreasurePreview = Instantiate(preview, treasurePreviewHolder);
        if (headerText != "") header.text = headerText;

        // DOKill stops any tween still running on the group, such as an earlier fade, so it cannot
        // undo the alpha reset that follows.
        group.DOKill();
        group.alpha = 0;
        group.interactable = true;
        group.blocksRaycasts = true;
        gameObject.SetActive(true);
        // The fade to full opacity takes 0.3 seconds and starts after showDelay seconds. With
        // showDelay at 0.5, the popup is fully shown at 0.8 seconds.
        group.DOFade(1, 0.3f).SetDelay(showDelay);
    }

    public void Hide()
    {
        group.DOKill();
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
        // Unity's overloaded null check also treats an already destroyed copy as null, so Destroy
        // is skipped in that case too.
        if (temporalTreasurePreview != null) Destroy(temporalTreasurePreview);
        gameObject.SetActive(false);
    }
}
