/*
 * Plays the HUD popups of a run and of its finish. These are a one-shot finish button that hands
 * off to the next finish popup, the fever mode banner and its bookkeeping, confetti and smile
 * bursts, and an end-of-level transition that flies the player parts onto a landing point. They
 * also include pickups that fly into the coin and ruby counters through UIManager.FlyMoneys, and
 * the size-up and combo labels. popupShowed guards the finish button between PopupButton and
 * HidePopupButton, and feverModeON, lastKill and lastCoins carry fever state between calls of
 * FeverModePopupBehaviour. Timing is done with DOTween sequences and delayed calls on the
 * LevelManager and UIManager singletons.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPopups : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI ComboText;
    [SerializeField] private TextMeshProUGUI pointsText;
    [SerializeField] private TextMeshProUGUI addPointsText;
    [SerializeField] private TextMeshProUGUI sizeUpText;
    [SerializeField] private CanvasGroup keysGroup;
    [SerializeField] private CanvasGroup coinsPickup;
    [SerializeField] private Image feverModePopup;
    [SerializeField] private CanvasGroup feverModeGroup;
    [SerializeField] private Slider feverModeSlider;
    [SerializeField] private ParticleSystem confetti;
    [SerializeField] private ParticleSystem smiles;
    [SerializeField] private UIOfflineEarnings offlineEarnings;
    [SerializeField] private RectTransform scaleTransition;
    [SerializeField] private Image whiteFade;
    [SerializeField] private Button popupButton;
    /// <summary>
    /// True from PopupButton until the click chain finishes or HidePopupButton runs; while true it
    /// blocks a second setup.
    /// </summary>
    private bool popupShowed = false;
    readonly Vector2 transitionMinScale = new Vector2(0.0f, 0.0f);
    readonly Vector2 transitionMaxScale = new Vector2(1f, 1f);
    private bool feverModeON;
    private int lastCoins;
    private int lastKill;
    private int points;
    private int pointsCombo = 0;
    /// <summary>
    /// Public and static so UIManager.FlyMoneys shakes with the same values; changing one of them
    /// changes both.
    /// </summary>
    public static float shakeTime = 0.3f;
    public static float shakeStrength = 0.5f;
    public static int shakeVibrate = 10;
    public static float shakeRandomess = 90f;
    private void Start()
    {
    }
    private void Update()
    {
    }
    /// <summary>
    /// Shows the finish button once and wires it so a click runs clickEvent, shrinks this popup
    /// layer, and then moves the finish flow on to its next popup.
    /// </summary>
    public void PopupButton(System.Action clickEvent)
    {
        if (!popupShowed)
        {
            this.popupShowed = true;
            // Clearing listeners keeps callbacks from earlier popups from firing on the same
            // button.
            popupButton.onClick.RemoveAllListeners();
            popupButton.onClick.AddListener(delegate ()
            {
                // Read at click time: a level end progress of 25 or less waits half a second
                // before the next popup, and anything above 25 moves on at once.
                var nextPopupDelay = LevelManager.instance.levelEndProgress <= 25 ? 0.5f : 0;
                clickEvent();
                // Disabling the button right after the callback stops a second tap from running it
                // again.
                popupButton.interactable = false;
                UIManager.instance.pigModule.LetPigPlayWithBall();
                // This scales the popups object itself, not the button.
                transform.DOScale(0, 0.15f).OnComplete(delegate
                {
                    DOVirtual.DelayedCall(nextPopupDelay, delegate
                    {
                        // If HidePopupButton ran during the wait, the flag is false and the next
                        // popup is skipped.
                        if (popupShowed)
                        {
                            UIManager.instance.finishModule.NextFinishPopup(0);
                            DOVirtual.DelayedCall(0.15f, delegate
                            {
                                // The flags are reset 0.15s after moving on, which is also when
                                // PopupButton will accept a new call.
                                popupButton.gameObject.SetActive(false);
                                popupButton.interactable = true;
                                popupShowed = false;
                            });
                        }

                    });
                    
                });
            });
            // Starting at scale 0 makes the button grow in over 0.4s.
            this.popupButton.gameObject.GetComponent<RectTransform>().localScale = Vector3.zero;
            this.popupButton.gameObject.SetActive(true);
            this.popupButton.gameObject.GetComponent<RectTransform>().DOScale(1f, 0.4f);
        }
    }
    public void HidePopupButton()
    {
        if (this.popupShowed)
        {
            // Clearing the flag first also cancels a pending click chain at its popupShowed check.
            this.popupShowed = false;
            this.popupButton.gameObject.GetComponent<RectTransform>().DOScale(0f, 0.4f).OnComplete(delegate
            {
                this.popupButton.gameObject.SetActive(false);
                // Re-enabled so the next PopupButton call finds the button clickable.
                this.popupButton.interactable = true;
            });
        }
    }
    /// <summary>
    /// Checks fever progress once per call, in this order: start the banner, end fever at the kill
    /// cap, reset the counters, and end fever when the slider is nearly full.
    /// </summary>
    public void FeverModePopupBehaviour()
    {
        // feverModeON keeps the banner from restarting on every call while kills stay above the
        // threshold.
        if (LevelManager.currentKillOnRun >= LevelManager.instance.playerController.feverModePoints && !this.feverModeON)
        {
            this.FeverModePopup();
        }
        if (LevelManager.currentKillOnRun >= LevelManager.instance.currentFeverPoints)
        {
            this.lastKill += LevelManager.instance.playerController.feverModePoints;
            // The cast truncates, so 15 fever points add 7 coins.
            this.lastCoins += (int)(LevelManager.instance.currentFeverPoints * 0.5f);
            this.feverModeON = false;
            this.feverModeSlider.value = 0f;

            LevelManager.instance.playerController.DeactiveFeverMode();
        }
        // Compared against half the cap as a float; with a cap of 20, the counter resets once it
        // exceeds 10.
        if (this.lastKill > LevelManager.instance.currentFeverPoints / 2f && !this.feverModeON)
        {
            this.lastKill = 0;
            feverModeSlider.enabled = false;
        }
        if (this.lastCoins > LevelManager.instance.currentFeverPoints / 2f && !this.feverModeON)
        {
            this.lastCoins = 0;
            feverModeSlider.enabled = false;
        }

        // Using 0.985 rather than 1 treats a slider that stops just short of full as full.
        if(feverModeSlider.value >= 0.985f)
        {
            feverModeSlider.value = 0;
            this.feverModeON = false;
            feverModeSlider.enabled = false;

            LevelManager.instance.playerController.DeactiveFeverMode();
        }
    }
    public void ExplodeConfetti(float delay = 0)
    {
        // DelayedCall uses unscaled time by default, so the burst still fires while the game is
        // paused; the object is activated before Play so the system can run.
        DOVirtual.DelayedCall(delay, delegate
        {
            this.confetti.gameObject.SetActive(true);
            this.confetti.Play();
        });
    }
    public void ExplodeSmiles(float delay = 0)
    {
        DOVirtual.DelayedCall(delay, delegate
        {
            this.smiles.gameObject.SetActive(true);
            this.smiles.Play();
        });
    }
    /// <summary>
    /// Ends a level. It restores normal time and flies the player parts out to a transition point.
    /// It then lands them in front of the player, keeping only the first two or three, and finally
    /// draws a marker line chosen by level end progress.
    /// </summary>
    public void ScaleTransition()
    {
        LevelManager.instance.playerController.Taptic();
        // The scaled tweens below would stall or slow if timeScale were left below 1.
        Time.timeScale = 1f;
        DOVirtual.DelayedCall(0, delegate
        {
            EffectsManager.instance.SpawnNoObject(EffectsManager.FinishExplode, LevelManager.instance.playerController.transform.position);
        });
        PlayerController playerController = LevelManager.instance.playerController;
        // Progress above 25 keeps two parts and 25 or less keeps three; the landing loop kills
        // every part whose index is star or more. For example, progress 30 gives star 2, so only
        // indices 0 and 1 survive.
        int star = LevelManager.instance.levelEndProgress > 25 ? 2 : 3;
        playerController.Appear(AppearType.Jump);
        playerController.transform.position = new Vector3(0f, 1f, 0f);
        DataManager.instance.SaveMoney();
        Camera.main.transform.parent.GetComponent<MoveTowardTarget>().enabled = true;
        Camera.main.transform.parent.gameObject.GetComponent<MoveTowardTarget>().SetTarget(this.scaleTransition);
        Camera.main.transform.DORotateQuaternion(Quaternion.Euler(new Vector3(5, 180, 0)), 0.35f);
        UIManager.instance.worldCurveController.enabled = false;
        LevelManager.instance.playerController.playerLenght.PlayerID = -1;
        foreach (PlayerPart playerPart in LevelManager.instance.playerController.meshController.currentPlayerParts)
        {
            if (playerPart != null && playerPart.GetComponent<Outline>() != null)
            {
                playerPart.GetComponent<Outline>().enabled = false;
            }
        }
        UIManager.instance.tutorial.ChangeText(UITutorialType.TransitionHitTarget);
        foreach (PlayerPart playerPart in LevelManager.instance.playerController.meshController.currentPlayerParts)
        {
            playerPart.transform.DOKill();
            // The move and the Jump below start together on the same part. When the 0.5s move
            // ends, the part snaps to local z 0 or 18 according to the sign of its local z, and
            // starts levitating.
            playerPart.transform.DOMove(new Vector3(0f, 2f, 18f), 0.5f).OnComplete(delegate
            {
                if (playerPart.transform.localPosition.z < 0)
                {
                    playerPart.transform.localPosition = new Vector3(0, 2f, 0);
                }
                else
                {
                    playerPart.transform.localPosition = new Vector3(0, 2f, 18f);
                }
                playerPart.ChangeMode(PartMode.Levitate);
            });
            // Jump power grows with the part's local z: a part at z 6 jumps with power 10 + 6/3 =
            // 12.
            playerPart.MoveParts().Jump(new Vector3(Random.Range(10f, 11f), Random.Range(0.5f, 2f) + playerPart.transform.localPosition.y, -45), 10 + (playerPart.transform.localPosition.z / 3), 1, 1f);
        }
        // The transform is captured now, but its position is read when the explosion fires 0.8s
        // later.
        Transform playerT =LevelManager.instance.playerController.meshController.currentPlayerParts[0].transform;
        DOVirtual.DelayedCall(0.8f, delegate
        {
            EffectsManager.instance.SpawnNoObject(EffectsManager.FinishExplode, playerT.transform.position);
        });
        DOVirtual.DelayedCall(0.5f, delegate
        {
            // Starts at 0.5s, when the parts' moves end, and runs for 0.8s with linear ease to z
            // 18.
            LevelManager.instance.playerController.transform.DOMove(new Vector3(0f, 0.5f, 18f), 0.8f).SetEase(Ease.Linear).OnComplete(delegate
            {
                
                List<PlayerPart> spawnedParts = LevelManager.instance.playerController.meshController.currentPlayerParts;
                // Lengths are restored before landingPoint reads Lenght, so the landing lies 1.2
                // lengths ahead of the body. For example, a length of 5 puts it 6 units along
                // forward.
                LevelManager.instance.playerController.meshController.ReestablishPartLenght();
                Vector3 forward = LevelManager.instance.playerController.transform.forward;
                Vector3 landingPoint = LevelManager.instance.playerController.transform.position + (forward * 1.2f * LevelManager.instance.playerController.playerLenght.Lenght);
                foreach (PlayerPart playerPart in spawnedParts)
                {
                    playerPart.ChangeMode(PartMode.Fall);
                }

                foreach (PlayerPart playerPart in spawnedParts)
                {
                    playerPart.MoveParts().Jump(landingPoint + new Vector3(Random.Range(-0.1f, 0.1f), 0f, Random.Range(-0.1f, 0.1f)), Random.Range(1.5f, 2f), 1, 0.75f);
                    playerPart.transform.DOScale(new Vector3(2.1f, 2.1f, 2.1f), 0.7f);

                    // spawnedParts is the mesh controller's own list, so survival follows that
                    // list's order.
                    if (spawnedParts.IndexOf(playerPart) > star - 1)
                    {
                        playerPart.GetComponent<Health>().Die();
                        playerPart.transform.DOScale(new Vector3(2.1f, 2.1f, 2.1f), 0.35f);
                    }
                }
            });
        });
        
        // At 2s, the line goes right of centre for progress up to 25, across both sides for
        // progress up to 75, and left of centre above 75.
        DOVirtual.DelayedCall(2, delegate
        {
            if (LevelManager.instance.levelEndProgress <= 25)
            {
                EffectsManager.instance.lineRenderer.DrawLine(new Vector3(0f, 1f, -0.5f), new Vector3(10.3f, 1, -0.5f), Color.white, 3f, 0.01f);
            } else if(LevelManager.instance.levelEndProgress <= 75)
            {
                EffectsManager.instance.lineRenderer.DrawLine(new Vector3(10.3f, 1, -0.5f), new Vector3(0f, 1f, -0.5f), Color.white, 3f, 0.01f);
                EffectsManager.instance.lineRenderer.DrawLine(new Vector3(0f, 1f, -0.5f), new Vector3(-10.3f, 1, -0.5f), Color.white, 3f, 0.01f);
            } else
            {
                EffectsManager.instance.lineRenderer.DrawLine(new Vector3(0f, 1f, -0.5f), new Vector3(-10.3f, 1, -0.5f), Color.white, 3f, 0.01f);
            }
        });
    }
    /// <summary>
    /// Raises the fever banner. The group fades in while the banner swings up to y 500, and when it
    /// arrives the banner is hidden and fever mode starts on the player. At 1.7s it turns and
    /// slides to x 1016, and at 1.85s the group fades out.
    /// </summary>
    public void FeverModePopup()
    {
        // Set before the tweens so FeverModePopupBehaviour does not call this again while the
        // banner plays.
        this.feverModeON = true;
        this.feverModePopup.gameObject.SetActive(true);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(this.feverModeGroup.DOFade(1f, 0.25f).OnStart(delegate ()
        {
            this.feverModePopup.gameObject.GetComponent<RectTransform>().DORotate(new Vector3(25f, 0f, 90f), 0.25f).SetEase(Ease.OutBack);
        }));
        sequence.Insert(0f, this.feverModePopup.gameObject.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, 500f), 0.25f).OnComplete(delegate ()
        {
            this.feverModePopup.gameObject.SetActive(false);
            this.feverModePopup.DOFade(1f, 0.25f);
            LevelManager.instance.playerController.ActiveFeverMode();
        }).SetEase(Ease.OutBack));
        sequence.Insert(1.7f, this.feverModePopup.gameObject.GetComponent<RectTransform>().DORotate(new Vector3(0f, 0f, 90f), 0.25f));
        sequence.Insert(1.7f, this.feverModePopup.gameObject.GetComponent<RectTransform>().DOAnchorPosX(1016f, 0.25f));
        sequence.Insert(1.85f, this.feverModeGroup.DOFade(0f, 0.25f));
    }
    /// <summary>
    /// Fades the pickup label in, moves it to the coin icon after half a second, then resets it
    /// below its anchor, shakes it and launches the coin burst that credits the coins.
    /// </summary>
    public void CoinPickup(int coins)
    {
        RectTransform coinsIcon = EffectsManager.instance.GetCoinsIcon(true);

        this.coinsPickup.DOFade(1, 0.5f);
        this.coinsPickup.transform.DOMove(coinsIcon.position, 0.5f).SetDelay(0.5f).OnComplete(delegate
        {
            // Put back at (0, -55) and hidden so the next pickup starts from the same place.
            this.coinsPickup.transform.localPosition = new Vector3(0f, -55f);
            this.coinsPickup.alpha = 0f;
            Sequence sequence = DOTween.Sequence();
            sequence.Append(this.coinsPickup.transform.DOShakeScale(0.2f, 0.5f, 10, 90f, true).OnStart(delegate ()
            {
                // FlyMoneys runs when the shake starts, so the balance is credited 0.2s into the
                // shake.
                UIManager.instance.FlyMoneys(this.coinsPickup.transform.GetComponent<RectTransform>(), coins);
            }));
            sequence.Insert(0f, this.coinsPickup.transform.DOScale(0.1f, 0.2f));
        });
    }
    public void CountRuby()
    {
        // Only runs with at least two kills in the current run, and then it always counts one
        // ruby.
        if (LevelManager.currentKillOnRun >= 2)
        {
            RectTransform rubyIcon = EffectsManager.instance.rubyIcon;
            int count = 1;
            this.keysGroup.DOFade(1, 0.5f);
            this.keysGroup.transform.DOMove(rubyIcon.position, 0.5f).SetDelay(0.5f).OnComplete(delegate
            {
                this.keysGroup.transform.localPosition = new Vector3(0f, -55f);
                this.keysGroup.alpha = 0f;
                Sequence sequence = DOTween.Sequence();
                sequence.Append(this.keysGroup.transform.DOShakeScale(0.2f, 0.5f, 10, 90f, true).OnStart(delegate ()
                {
                    // Passing true selects the ruby icon and the ruby balance in FlyMoneys.
                    UIManager.instance.FlyMoneys(this.keysGroup.transform.GetComponent<RectTransform>(), count, true);
                }));
                sequence.Insert(0f, this.keysGroup.transform.DOScale(0.1f, 0.2f));
            });
        }
    }
    public void CountOneAtPoint(Vector3 worldPos)
    {
    }
    /// <summary>
    /// Pops the size-up label in and shakes it, wobbles it for ten 0.2s half-swings (two seconds),
    /// then shrinks it away.
    /// </summary>
    public void SizeUp()
    {
        // Killing earlier tweens lets a repeated call restart the popup from zero scale.
        this.sizeUpText.transform.DOKill();
        this.sizeUpText.transform.localScale = Vector3.zero;
        this.sizeUpText.transform.DOScale(1f, 0.1f).OnComplete(delegate ()
        {
            this.ShakePopup(this.sizeUpText.transform);
        });
        // A relative rotation with an even yoyo count ends back at the starting angle.
        this.sizeUpText.transform.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.2f).SetRelative(true).SetLoops(10, LoopType.Yoyo).OnComplete(delegate ()
        {
            this.sizeUpText.transform.DOScale(0f, 0.1f).SetDelay(0.1f);
        });
    }
    public void CountPoints()
    {

    }
    /// <summary>
    /// Pops a "+ combo" label and, for combos of two or more, slides in a COMBO label that fades
    /// out after 1.5s.
    /// </summary>
    public void AddCombo(int combo)
    {
        addPointsText.transform.DOKill();
            addPointsText.transform.localScale = Vector3.zero;
            addPointsText.text = "+ " + combo;
        // Overshoots to 1.3 in 0.14s, then settles at 1 after a 0.25s pause.
        addPointsText.transform.DOScale(1.3f, 0.14f).OnComplete(delegate ()
        {
            addPointsText.transform.DOScale(1f, 0.1f).SetDelay(0.25f);
        });
            // Ten 0.35s half-swings, 3.5 seconds in all, run before the label shrinks away.
            addPointsText.transform.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.35f).SetRelative(true).SetLoops(10, LoopType.Yoyo).OnComplete(delegate ()
            {
                addPointsText.transform.DOScale(0f, 0.1f).SetDelay(0.05f);
            });
        pointsCombo = combo;
        if (pointsCombo == 1)
        {
            // A combo of 1 stops any COMBO fade still running and leaves the label as it is; a
            // combo of zero or less reaches neither branch.
            ComboText.DOKill();
        }
        if (pointsCombo >= 2)
        {
            ComboText.text = "COMBO x" + pointsCombo;
            ComboText.transform.DOKill();
            ComboText.DOKill();
            ComboText.DOFade(1, 0.2f);
            ComboText.transform.localPosition = new Vector3(0f, -87.7f);
            ComboText.transform.DOLocalMove(new Vector3(0f, 0f), 0.5f);
            // The delayed fade-out starts after the 0.2s fade-in has ended, so the two fades don't
            // overlap.
            ComboText.DOFade(0, 0.3f).SetDelay(1.5f);
        }
    }
    private void ShakePopup(Transform popup)
    {
        // Uses the shared static shake values.
        popup.DOShakeScale(shakeTime, shakeStrength, shakeVibrate, shakeRandomess);
    }
}
