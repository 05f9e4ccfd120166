/*
 * Drives the shared game HUD and screen overlays through DOTween. It updates the coin and ruby
 * counters, fades a full-screen black image in and out, flies pooled coin images toward a counter
 * and credits the balance, and rebuilds a level on restart. Other scripts reach it through the
 * static instance set in Awake, so it must wake before anything calls it. The fades set the
 * overlay's raycastTarget, so clicks are blocked while the overlay is visible. Counter animations
 * keep the last counted value per currency in private fields, and effects are chained with delayed
 * calls rather than coroutines.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake with no duplicate check, so if two managers wake, the last one to wake
    /// wins.
    /// </summary>
    public static UIManager instance;

    public Canvas mainCanvas;
    public CanvasGroup moneyText;
    public TextMeshProUGUI coinsText;
    public Image coinsIcon;

    public TextMeshProUGUI rubiesText;
    public Image rubyIcon;

    public Follow userCamera;
    public Follow worldCurveController;
    public Camera uiCamera;
    public Camera mainCamera;

    public Image cameraBlackFade;

    public UIKeys keysProgress;
    public UIReviveScreen reviveScreen;
    public UIShop shop;
    public UIOfflineEarnings offlineEarnings;
    public UIChestRoom chestRoom;
    public UITutorial tutorial;
    public UIGame gameModule;
    public UIFinish finishModule;
    public UIPopups popupsModule;
    public UIDebug debugModule;
    public UIStart startModule;
    public UISettings settingsModule;
    public UpgradesUI upgradesModule;
    public UITools toolsModule;
    public UIPig pigModule;
    public UIGift giftModule;
    public UIGift exposedGiftModule;
    public UIRateUs rateUs;

    /// <summary>
    /// Holds Time.time as of Awake; nothing in this class refreshes it afterwards.
    /// </summary>
    public static float currentTime;

    /// <summary>
    /// -1 marks that no value has been counted yet; counter mode starts its roll from these fields
    /// and then stores the target back into them.
    /// </summary>
    private int tempCoinsCount = -1;
    private int tempRubyCount = -1;

    public void Awake()
    {
        instance = this;

        currentTime = Time.time;
    }

    private void Start()
    {

    }

    public void FadeOnStart()
    {
        // Blocking raycasts first keeps taps from reaching buttons under the overlay while it
        // fades.
        cameraBlackFade.raycastTarget = true;
        cameraBlackFade.color = Color.black;
        // Starts fully black, waits 0.3s, then clears over 0.4s; SetUpdate(true) runs it on
        // unscaled time so a zero timeScale does not stall it, and clicks are released only when
        // it completes.
        cameraBlackFade.DOColor(new Color(0, 0, 0, 0), 0.4f).SetDelay(0.3f).SetUpdate(true).OnComplete(() => cameraBlackFade.raycastTarget = false);
    }

    public void FadeInAndOut(float duration = 0.2f, float delay = 0.4f)
    {
        cameraBlackFade.raycastTarget = true;
        // Resetting to transparent makes the fade-in start from nothing, even if an earlier fade
        // left the overlay partly dark.
        cameraBlackFade.color = new Color(0, 0, 0, 0);
        cameraBlackFade.DOColor(Color.black, duration).SetUpdate(true).OnComplete(() => 
        {
            // The hold between the fades passes false, so unlike the two fades it runs on scaled
            // time. With the defaults: 0.2s to black, 0.4s held, 0.2s back.
            DOVirtual.DelayedCall(delay, () => 
            {
                cameraBlackFade.DOColor(new Color(0, 0, 0, 0), duration).SetUpdate(true).OnComplete(() => cameraBlackFade.raycastTarget = false);
            }, false);
        });
    }

    public void BuyNoAds()
    {
        if (!DataManager.instance.noAds)
        {

        }
    }

    public void CancelNoAds()
    {
        
    }

    public void RestoreNoADS()
    {

    }

    /// <summary>
    /// Schedules four haptic taps at delay times 3, 2, 1 and 0, so with the default 0.1 they land
    /// at 0, 0.1, 0.2 and 0.3 seconds.
    /// </summary>
    public static void ContinuousTaptic(float delay = 0.1f)
    {
        var counter = 4;

        while(counter > 0)
        {
            counter--;
            // The counter is decremented before the call, so the last tap is scheduled at zero
            // delay.
            DOVirtual.DelayedCall(delay * counter, () => LevelManager.instance.playerController.Taptic());
        }
    }

    /// <summary>
    /// Refreshes the coin or ruby counter. With counter false it sets the text at once and punches
    /// the icon; with counter true it rolls the number from the last stored value to the target
    /// over counterTime seconds.
    /// </summary>
    public void UpdateMoneyText(bool counter = false, bool ruby = false, int value = -1, float counterTime = 1)
    {
        if (!LevelManager.instance.levelWin)
        {
            var money = DataManager.instance.money;
            // A value of -1 means the stored balance of the chosen currency is used.
            value = value == -1 ? (ruby ? DataManager.instance.ruby : money) : value;
            // In the instant branch, coins display this formatted coin balance rather than value,
            // while rubies display value.
            var formattedMoney = Helpers.FormatMoney(money);
            var countText = ruby ? rubiesText : coinsText;

            // Seeds the ruby start on first use, so the first ruby roll starts at its target
            // instead of at -1.
            if (ruby && tempRubyCount == -1) tempRubyCount = value;

            switch (counter)
            {
                case false:
                    // Killing old tweens stops a still-running roll from overwriting the text just
                    // set.
                    countText.DOKill();
                    moneyText.DOKill();

                    countText.text = ruby ? value.ToString() : formattedMoney;

                    // A zero-length fade to 0 followed by a 0.3s fade to 1 makes the counter blink
                    // back in.
                    moneyText.DOFade(0, 0.0f).OnComplete(() => moneyText.DOFade(1, 0.3f));

                    var moneyIcon = ruby ? rubyIcon : coinsIcon;
                    moneyIcon.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.5f);

                    break;
                case true:

                    moneyText.DOKill();
                    moneyText.DOFade(0, 0.0f).OnComplete(() => moneyText.DOFade(1, 0.3f));
                    var startCount = ruby ? tempRubyCount : tempCoinsCount;

                    var tempCount = startCount;
                    // The tween interpolates from startCount to value and only writes the local
                    // tempCount; OnUpdate turns that into text. For example, rolling from 100 to
                    // 200 with linear ease and counterTime 1 shows 150 at 0.5s.
                    DOTween.To(() => startCount, x => tempCount = x, value, counterTime).SetEase(Ease.Linear).OnUpdate(() =>
                    {
                        countText.text = ruby ? tempCount.ToString() : Helpers.FormatMoney(tempCount);
                    });

                    // The target is stored immediately, not when the roll ends, so a call made
                    // mid-roll starts from the new target.
                    if (ruby) tempRubyCount = value;
                    else tempCoinsCount = value;

                    break;
            }
        }
        else
        {
            (ruby ? rubiesText : coinsText).text = "0";
        }
    }

    public void InputName(string text)
    {

    }

    public void OpenShop()
    {

    }


    /// <summary>
    /// Replays the current level after delay seconds. It fades to black, resets the player,
    /// cameras, pet and level objects while the screen is dark, and then starts the level again.
    /// </summary>
    public void Restart(float delay)
    {
        // Passing false makes the initial wait use scaled time.
        DOVirtual.DelayedCall(delay, () => 
        {
            FadeInAndOut();
            
            // The 0.2s matches FadeInAndOut's default fade-in, so the resets run once the screen
            // is fully black.
            DOVirtual.DelayedCall(0.2f, () =>
            {
                AudioManager.StopAllSound();

                LevelManager.instance.KillAllCoins();

                LevelManager.instance.DisableTrapsAndCoins();
                LevelManager.level--;
                LevelManager.levelProgress = 0;
                // Save runs after the level index is decremented and progress zeroed, so those are
                // the values that get stored.
                DataManager.instance.Save();

                LevelManager.instance.playerController.transformController.Reload();
                LevelManager.instance.playerController.meshController.Reload();
                LevelManager.instance.playerController.rigController.Reload();
                LevelManager.instance.playerController.sizeController.Reload();
                LevelManager.instance.playerController.upgradesController.Reload();
                LevelManager.instance.playerController.ResetPlayerStats();
                // Both follow components are repointed at the player's follow target only after
                // every player controller has reloaded.
                userCamera.target = LevelManager.instance.playerFollow.GetTarget();
                worldCurveController.target = LevelManager.instance.playerFollow.GetTarget();

                LevelManager.instance.pigTransform.localPosition = new Vector3(0, 0.9f, 5f);
                LevelManager.instance.pigTransform.localRotation = Quaternion.identity;
                UIManager.instance.pigModule.Disable(true);

                LevelManager.instance.dog.Reset();
                LevelManager.instance.dog.GetComponent<DogController>().PenIN();
                LevelManager.instance.dogFollow.GetTarget().localPosition = new Vector3(0, 0.7f, 4);

                LevelManager.instance.DisableCurrentLevel();
                LevelManager.instance.EnableCurrentLevel();
                LevelManager.instance.ChangeTarget(0);

                UIManager.instance.finishModule.CloseFinish();
                UIManager.instance.finishModule.CloseFinishButton();
                LevelManager.instance.StartLevel();
                UnityEngine.UI.Button continueButton = finishModule.collectButton;
                // The label is chosen after StartLevel, from whatever levelWin holds at that
                // moment.
                string buttonText = LevelManager.instance.levelWin ? "CONTINUE" : "REVIVE";
                continueButton.GetComponent<MonkeyWrench>().SetText(buttonText);
            });
        }, false);
    }



    /// <summary>
    /// Shakes the source text, then after 0.2s spawns ten pooled coin or ruby images scattered
    /// around it that fly back onto it, and credits count to the balance.
    /// </summary>
    public void FlyMoneys(TextMeshProUGUI fromText, int count, float time = 1, bool ruby = false)
    {
        fromText.transform.DOShakeScale(UIPopups.shakeTime, UIPopups.shakeStrength, UIPopups.shakeVibrate, UIPopups.shakeRandomess);

        DOVirtual.DelayedCall(0.2f, () =>
        {
            var moneyIcon = ruby ? rubyIcon : coinsIcon;
            for (int i = 0; i < 10; i++)
            {
                // pos is the text's position in uiTransform's local space; the coins later move to
                // it with DOLocalMove, so in this overload they gather on the source text, not on
                // the counter icon.
                var pos = EffectsManager.instance.uiTransform.InverseTransformPoint(fromText.transform.position);
                GameObject coin = EffectsManager.SpawnMoneyImage(moneyIcon, true, ruby);
                // The int overload of Random.Range gives a whole number from -150 to 149; it is
                // then remapped through CoinsManager's startY and startYPow, with Sign keeping it
                // on the same side of zero.
                float yOffset = Random.Range(-150, 150);
                yOffset = CoinsManager.startY + Mathf.Pow(yOffset, CoinsManager.startYPow) * Mathf.Sign(yOffset);
                float xOffset = Random.Range(-150, 150);

                xOffset = CoinsManager.startY + Mathf.Pow(xOffset, CoinsManager.startYPow) * Mathf.Sign(xOffset);

                Vector2 spawnPos = new Vector2(pos.x + xOffset, pos.y + yOffset);

                coin.transform.position = moneyIcon.transform.position;
                // Setting localPosition after position overrides it, so spawnPos decides where the
                // coin starts.
                coin.transform.localPosition = spawnPos;
                coin.transform.rotation = moneyIcon.transform.rotation;
                coin.SetActive(true);

                Sequence seq = DOTween.Sequence();
                seq.Append(coin.transform.DOLocalMove(pos, CoinsManager.endTime).SetEase(CoinsManager.ease));
                // Inserted at time 0, the shrink to 0.8 runs alongside the flight instead of after
                // it.
                seq.Insert(0, coin.transform.DOScale(0.8f, 0.1f));
                seq.OnComplete(() =>
                {
                    EffectsManager.DespawnMoneyImage(coin);

                    var playerController = LevelManager.instance.playerController;
                    // The burst colour depends on the first player part's belt, so
                    // currentPlayerParts must not be empty when a coin lands.
                    var demonColor = playerController.meshController.currentPlayerParts[0].GetComponent<PlayerPart>().GetBelt();
                    var particle = VFXManager.instance.PlayVFX(ParticlePool.ParticleType.COIN_SMASH, moneyIcon.transform.position, new Vector3(0f, 180f, 0f), 0.1f, false);
                    particle.Settings.InitialColor = demonColor ? ColorsManager.instance.demonHorn : ColorsManager.instance.coinColor;
                    InitData initData = new InitData
                    {
                        InitialVelocity = Vector3.zero,
                        SizeMultiplier = 0.22f
                    };

                    particle.InitializeParticle(initData);

                    AudioManager.PlaySound(AudioManager.ParticleExplosion, 0.7f, 0.9f, 1.2f);

                    if (!ruby)
                    {
                        // Killing and resetting scale before punching keeps overlapping punches
                        // from several coins from adding up.
                        moneyIcon.transform.DOKill();
                        moneyIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                        moneyIcon.transform.DOPunchScale(CoinsManager.punchScaleValue, CoinsManager.punchScaleTime);
                    }
                    else
                    {
                        moneyIcon.transform.DOKill();
                        moneyIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                        // Rubies get a stronger punch: a full unit over 0.8s with two vibrations
                        // and no elasticity.
                        moneyIcon.transform.DOPunchScale(new Vector3(1, 1, 1), 0.8f, 2, 0);
                    }

                    
                });
            }

            // The balance is credited 0.2s after spawning, not when the coins land, so the balance
            // can change before the last coin arrives.
            DOVirtual.DelayedCall(0.2f, () =>
            {
                AudioManager.PlaySound(AudioManager.CoinsPop, 0.95f, 1.05f, 1.6f);
                DataManager.instance.AddMoney(count, ruby);
            });
        }, false);
    }

    /// <summary>
    /// Plays the same burst as the other overload, without the shake or the initial wait; here the
    /// coins fly in world space to the counter icon.
    /// </summary>
    public void FlyMoneys(RectTransform fromRect, int count, bool ruby = false)
    {
        var moneyIcon = ruby ? rubyIcon : coinsIcon;
        for (int i = 0; i < 10; i++)
        {
            GameObject coin = EffectsManager.SpawnMoneyImage(moneyIcon, true, ruby);
            float yOffset = Random.Range(-150, 150);
            yOffset = CoinsManager.startY + Mathf.Pow(yOffset, CoinsManager.startYPow) * Mathf.Sign(yOffset);
            float xOffset = Random.Range(-150, 150);

            xOffset = CoinsManager.startY + Mathf.Pow(xOffset, CoinsManager.startYPow) * Mathf.Sign(xOffset);

            Vector2 spawnPos = new Vector2(xOffset, yOffset);

            coin.transform.position = fromRect.transform.position;
            coin.transform.localPosition = spawnPos;
            coin.transform.rotation = moneyIcon.transform.rotation;
            coin.SetActive(true);

            // The destination is read once per coin at spawn; moving the icon afterwards does not
            // redirect coins already in flight.
            var pos = moneyIcon.transform.position;

            Sequence seq = DOTween.Sequence();
            seq.Append(coin.transform.DOMove(pos, CoinsManager.endTime).SetEase(CoinsManager.ease));
            seq.Insert(0, coin.transform.DOScale(0.8f, 0.1f));
            seq.OnComplete(() =>
            {
                EffectsManager.DespawnMoneyImage(coin);

                var playerController = LevelManager.instance.playerController;
                var demonColor = playerController.meshController.currentPlayerParts[0].GetComponent<PlayerPart>().GetBelt();
                var particle = VFXManager.instance.PlayVFX(ParticlePool.ParticleType.COIN_SMASH, moneyIcon.transform.position, new Vector3(0f, 180f, 0f), 0.1f, false);
                particle.Settings.InitialColor = demonColor ? ColorsManager.instance.demonHorn : ColorsManager.instance.coinColor;

                InitData initData = new InitData
                {
                    InitialVelocity = Vector3.zero,
                    SizeMultiplier = 0.22f
                };

                particle.InitializeParticle(initData);

                AudioManager.PlaySound(AudioManager.ParticleExplosion, 0.7f, 0.9f, 1.2f);

                if (!ruby)
                {
                    moneyIcon.transform.DOKill();
                    moneyIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    moneyIcon.transform.DOPunchScale(CoinsManager.punchScaleValue, CoinsManager.punchScaleTime);
                }
                else
                {
                    moneyIcon.transform.DOKill();
                    moneyIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    moneyIcon.transform.DOPunchScale(new Vector3(1, 1, 1), 0.8f, 2, 0);
                }
            });
        }

        DOVirtual.DelayedCall(0.2f, () =>
        {
            AudioManager.PlaySound(AudioManager.CoinsPop, 0.95f, 1.05f, 1.6f);
            DataManager.instance.AddMoney(count, ruby);
        });
    }

    /// <summary>
    /// Slides the UI camera's parent to world point (5, 0, 0) over 0.75s and only then unlocks the
    /// chest, so the unlock waits for the camera.
    /// </summary>
    public void ChestRoomTreasure(UIChest treasureChest)
    {
        // Killing first stops an earlier camera move from fighting this one.
        UIManager.instance.uiCamera.transform.parent.DOKill();
        UIManager.instance.uiCamera.transform.parent.DOMove(new Vector3(5, 0, 0), 0.75f).OnComplete(() =>
        {
            chestRoom.UnlockTreasure(treasureChest);
        });;
    }

    /// <summary>
    /// The finish button takes clicks again after the given seconds, whatever held it off.
    /// </summary>
    public void ForceActionButtonInteractionInSeconds(float seconds)
    {
        // DelayedCall runs on unscaled time by default, so the countdown continues while timeScale
        // is zero.
        DOVirtual.DelayedCall(seconds, () => finishModule.collectButton.interactable = true);
    }

    // Chest room (rewards)
    public enum ResourcesData
    {
        /// <summary>
        /// This is the only member, and GetResourcesData ignores the argument anyway.
        /// </summary>
        Gold
    }

    // Times are saved as Unix seconds.
    public void SaveChestRoomTime()
    {
        // PlayerPrefs has no long setter, so the time is kept as a string; Save writes the
        // preferences to disk now rather than on quit.
        PlayerPrefs.SetString("ChestRoomTime", Utils.CurrentUnixTime.ToString());
        PlayerPrefs.Save();
    }

    public long GetResourcesData(ResourcesData data)
    {
        // Every argument returns the coin balance.
        return DataManager.instance.money;
    }

    public void SaveAdsOpenChestTime()
    {
        // Uses the same storage as SaveChestRoomTime, under its own key.
        PlayerPrefs.SetString("AdsOpenChestTime", Utils.CurrentUnixTime.ToString());
        PlayerPrefs.Save();
    }

    // Screen switching (UITools goes back to the game through it).
    public void ToggleScreen(ScreenState state)
    {
        // Only Playing is handled; any other state leaves the screen as it is.
        if (state == ScreenState.Playing)
            gameModule.Show();
    }

    // Salon level (Blob, Fungus)
    public Animator waiterAnimator;
    public GameObject Equipment;
    /// <summary>
    /// Public so code can set it, but hidden from the Inspector.
    /// </summary>
    [HideInInspector]
    public int currentLevel;

    /// <summary>
    /// Clears the black overlay over 0.4s on unscaled time; clicks are blocked until it is gone.
    /// </summary>
    public void FadeOut()
    {
        cameraBlackFade.raycastTarget = true;
        // No start colour is set, so the overlay clears from whatever it currently shows.
        cameraBlackFade.DOColor(new Color(0, 0, 0, 0), 0.4f).SetUpdate(true).OnComplete(() => cameraBlackFade.raycastTarget = false);
    }

    /// <summary>
    /// Dims the screen to half black and back, 0.2s each way, on unscaled time.
    /// </summary>
    public void Dim()
    {
        // Two yoyo loops end back on the colour the tween started from; raycastTarget is
        // untouched, so clicks pass through during the dim.
        cameraBlackFade.DOColor(new Color(0, 0, 0, 0.5f), 0.2f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
    }
}
