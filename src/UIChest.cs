/*
 * Drives one selectable chest in the chest room: resetting it, showing it, and playing the
 * tap-to-open reveal that ends by handing the chest back to its UIChestRoom. The room sets
 * chestTreasure and calls FillTreasure and ResetChest while preparing a round, then ShowChest
 * brings the chest in. A pointer press spends one room attempt and, after a short shake, runs
 * OpenChest. OpenChest's timed tweens end by calling the room's GiveTreasure. isDone blocks a
 * second open of the same chest until ResetChest clears it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UIChest : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Set by the room before FillTreasure; GiveTreasure later reads its count and name to grant
    /// the reward.
    /// </summary>
    public UIChestRoom.ChestTreasure chestTreasure;
    public ParticleSystem openEffect;
    public Transform chestPivot;
    public Animator chestAnimation;
    public UIChestRoom chestRoom;
    /// <summary>
    /// True once this chest has been opened this round, set by OnPointerDown or the room's
    /// UnlockTreasure; only ResetChest clears it.
    /// </summary>
    public bool isDone;
    public AnimationCurve spinCurve;
    public Image hightlight;
    public CanvasGroup itemUI;
    public Image goldIcon;
    public TextMeshProUGUI goldText;

    public void ShowChest(float delay)
    {
        itemUI.alpha = 0;
        itemUI.transform.localPosition = new Vector2(0, -250);
        chestAnimation.gameObject.transform.localScale = Vector2.one;
        chestAnimation.gameObject.transform.localPosition = Vector2.zero;
        // The item panel rises from y -250 to 115 and fades in, both over 0.6s and after the same
        // delay.
        itemUI.transform.DOLocalMove(new Vector2(0, 115), 0.6f).SetEase(Ease.OutBack).SetDelayIfPlaying(delay);
        itemUI.DOFade(1, 0.6f).SetDelayIfPlaying(delay);

        chestAnimation.gameObject.SetActive(true);
        // Disabling, rebinding and sampling frame zero puts the animator back at its default pose
        // before it is re-enabled, so the pose from a previous open doesn't carry over.
        chestAnimation.enabled = false;
        chestAnimation.Rebind();
        chestAnimation.Update(0);
        chestAnimation.enabled = true;
    }

    /// <summary>
    /// Returns each visual piece to its pre-round state: the animator is left disabled at its
    /// default pose, the highlight is invisible and zero-size, the pivot is hidden at zero scale,
    /// and the gold icon is a centred 80x80.
    /// </summary>
    public void ResetChest()
    {
        isDone = false;
        chestAnimation.gameObject.SetActive(true);
        chestAnimation.Rebind();
        chestAnimation.Update(0);
        chestAnimation.enabled = false;
        chestAnimation.gameObject.transform.localScale = Vector2.one;
        chestAnimation.gameObject.transform.localPosition = Vector2.zero;

        hightlight.rectTransform.sizeDelta = Vector2.zero;
        hightlight.transform.localRotation = Quaternion.identity;
        hightlight.color = new Color(1, 1, 1, 0);
        chestPivot.localPosition = Vector2.zero;
        chestPivot.localScale = Vector2.zero;
        chestPivot.localRotation = Quaternion.identity;
        chestPivot.gameObject.SetActive(false);

        itemUI.alpha = 0;
        itemUI.transform.localPosition = new Vector2(0, -250);
        var goldSizer = goldIcon.GetComponent<RectTransform>();
        goldSizer.anchorMin = new Vector2(0.5f,0.5f);
        goldSizer.anchorMax = new Vector2(0.5f,0.5f);
        goldSizer.anchoredPosition = Vector2.zero;
        goldSizer.sizeDelta = new Vector2(80,80);
        goldText.rectTransform.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Puts the sprite on the icon's first child and the whole-number count in the text, then sizes
    /// the icon so its longer side is 100 and places the text 20 below it.
    /// </summary>
    public void FillTreasure(Sprite itemIcon, float count)
    {
        var chestIcon = goldIcon.transform.GetChild(0).GetComponent<Image>();
        chestIcon.sprite = itemIcon;
        goldText.text = SolsavikLocalization.numText((int)count);

        var btSizer = goldIcon.GetComponent<RectTransform>();
        var txtRect = goldText.rectTransform;

        // Icon size
        float iconMax = 100f;
        float w = itemIcon.rect.width;
        float h = itemIcon.rect.height;
        float border = 20;
        // Example: a 200x100 sprite gives a 100x50 icon and puts the text at y = -(100/200*100+20)
        // = -70, while a 50x100 sprite gives a 50x100 icon and text at -120.
        if (w > h)
        {
            btSizer.sizeDelta = new Vector2(iconMax, iconMax * h / w);
            txtRect.anchoredPosition = new Vector2(0, -(iconMax/ w * h + border));
        }
        else
        {
            btSizer.sizeDelta = new Vector2(iconMax * w / h, iconMax);
            txtRect.anchoredPosition = new Vector2(0, -(iconMax + border));
        }
    }

    /// <summary>
    /// Starts the whole reveal at once with delayed sequences, so it needs no per-frame state; its
    /// last step calls the room's GiveTreasure.
    /// </summary>
    public void OpenChest()
    {
        chestAnimation.enabled = true;
        var chestSize = chestPivot.GetComponent<RectTransform>();
        hightlight.rectTransform.sizeDelta = chestSize.sizeDelta;
        hightlight.rectTransform.pivot = Vector2.one * 0.5f;

        hightlight.transform.localRotation = Quaternion.identity;
        hightlight.color = new Color(1, 1, 1, 0);
        chestPivot.localPosition = Vector2.zero;
        chestPivot.localScale = Vector2.one*0.8f;
        chestPivot.localRotation = Quaternion.identity;
        // Three full turns over 1.8s, shaped by spinCurve; FastBeyond360 keeps the full 1080
        // degrees instead of taking the shortest path.
        chestPivot.DOLocalRotate(Vector3.forward * 1080, 1.8f,RotateMode.FastBeyond360).SetEase(spinCurve);
        chestPivot.gameObject.SetActive(false);

        AudioHandler.instance.PlayClip("chest_open");

        var gold = goldIcon.GetComponent<RectTransform>();
        gold.anchorMin = new Vector2(0.5f, 0.5f);
        gold.anchorMax = new Vector2(0.5f, 0.5f);
        gold.anchoredPosition = new Vector2(0, -50);
        gold.sizeDelta = new Vector2(80, 80);

        goldText.rectTransform.anchoredPosition = new Vector2(0, 25);

        itemUI.DOFade(0.0f, 0.6f).SetDelay(0.6f);
        itemUI.transform.DOLocalMove(Vector2.zero, 0.5f).SetEase(Ease.OutQuad).SetDelay(0.6f);

        // Timeline from this call: the pivot is shown at 1.7s, the open animation plays at 2s, and
        // the particles and pivot zoom start at 2.5s.
        DOTween.Sequence()
            .AppendInterval(2)
            .AppendCallback(delegate() {chestAnimation.Play("chest_open");});

        DOTween.Sequence()
            .AppendInterval(1.7f)
            .AppendCallback(delegate () {chestPivot.gameObject.SetActive(true);});

        DOTween.Sequence()
            .AppendInterval(2.5f)
            .AppendCallback(delegate () {openEffect.Play();});

        // After the 0.5s move and the 0.4s scale-up to 3, the room is asked to grant the reward
        // and fly the icon into its popup.
        DOTween.Sequence()
            .AppendInterval(2.5f)
            .Append(chestPivot.DOLocalMove(Vector2.zero,0.5f))
            .Append(chestPivot.DOScale(3.0f,0.4f))
            .AppendCallback(delegate() { this.chestRoom.GiveTreasure(this,0.7f);})
            .Append(itemUI.DOFade(0.0f,0.6f).SetDelay(0.7f))
            .Append(itemUI.transform.DOLocalMove(Vector2.zero, 0.5f).SetEase(Ease.OutQuad));

        hightlight.DOFade(0.3f, 0.6f).SetDelay(1.2f);
        // One full turn every 8s, played twice.
        hightlight.transform.DOLocalRotate(Vector3.forward * 360, 8.0f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(2);
    }

    public void HideChest()
    {
        chestAnimation.gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Taps are ignored while the room is not ready, which covers its fade-in and any open
        // reward popup, and once this chest is done.
        if (!chestRoom.ready) return;
        if (isDone) return;

        AudioHandler.instance.PlayClip("chest_btn");

        chestRoom.attempt--;
        isDone = true;

        chestAnimation.gameObject.transform.localScale = Vector2.one;
        chestAnimation.gameObject.transform.DOShakeRotation(0.6f, Vector3.one, 1, 30);

        chestAnimation.gameObject.transform.localPosition = Vector2.zero;
        chestAnimation.gameObject.transform.DOShakePosition(0.6f, new Vector2(20, 20));

        // Waits just past the 0.6s shake before the reveal starts.
        DOTween.Sequence()
            .AppendInterval(0.65f)
            .AppendCallback(delegate() { this.OpenChest(); });
    }
}
