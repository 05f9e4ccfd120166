/*
 * Runs the chest-room reward screen: it deals treasures into the chests, tracks the picks left,
 * grants each picked chest's reward, and decides whether the round goes on or the room closes.
 * OpenChestRoom calls Reset to deal treasures and clear state, then picks the featured best
 * treasure and loads its key progress. It fades in and only then sets ready with two attempts.
 * Each chest tap lowers attempt and leads, through the chest's reveal, to GiveTreasure, which
 * fires the gold reward, clears ready and shows the popup. ClosePopup then closes the room after
 * the best reward, shows the no-thanks text when no picks are left, or shows the chest choices
 * again.
 */
using DG.Tweening;
using MoreMountains.NiceVibrations;
using SimpleJSON;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIChestRoom : MonoBehaviour
{
    public CanvasGroup chestRoomGroup;
    public CanvasGroup choseChestGroup;
    public TextMeshProUGUI noThanksText;
    public RectTransform chestsGrid;
    public List<RectTransform> keysIcons;
    public Image bestTreasureIcon;
    public Image bestRubies;
    public UIPerfectButton GetKeyAD;

    public CanvasGroup treasurePopupGroup;
    public RectTransform treasurePopup;
    public Image treasurePopupIcon;
    public ParticleSystem popupRays;

    public List<ChestTreasure> chestTreasures;
    public GameObject chestPrefab;
    /// <summary>
    /// Gate read by each UIChest tap: false until the fade-in ends, and false again from each
    /// GiveTreasure until ClosePopup's sequence completes.
    /// </summary>
    public bool ready = false;
    /// <summary>
    /// Picks left: set to 2 after the fade-in and lowered by one on each chest tap.
    /// </summary>
    public int attempt;
    /// <summary>
    /// Starts from the saved key count for the best treasure and grows by the count of each
    /// treasure named Keys that is granted.
    /// </summary>
    public int collectedKeys;
    /// <summary>
    /// Set when the first entry of chestTreasures is granted; makes ClosePopup leave the room.
    /// </summary>
    public bool bestRewardDone = false;
    public List<UIChest> chests;
    public ISkin bestTreasure;
    public UnityEvent onChestRoomClose = new UnityEvent();

    Tween noThanksTween;

    void Awake()
    {
        // Built with auto-kill off and left paused, so Reset can pause it. A tween nested in a
        // sequence dies with it, so ClosePopup nests a new fade here each time.
        noThanksTween = noThanksText.DOFade(1, 0.3f).SetEase(Ease.Linear).SetAutoKill(false).Pause();
    }

    /// <summary>
    /// Runs each time the room object is enabled, so the saved flag is cleared and the mission
    /// check made on every showing.
    /// </summary>
    private void OnEnable()
    {
        SaveManager.Instance.SaveBool("REF", false);
        MissionManager.Instance.Check<MissionOpenGiftChest>();
    }

    public void InitializeChestRoom()
    {
        chestRoomGroup.alpha = 0;
        chestRoomGroup.gameObject.SetActive(true);
        UIManager.instance.SaveChestRoomTime();
        AudioManager.instance.PlayFinale();

        // The extra-key ad button is interactable only when ads are enabled, and overrideColorTags
        // is set the opposite way.
        if (ADManager.instance.enableAds)
        {
            GetKeyAD.gameObject.GetComponent<MMTouchButton>().SetButtonInteractable(true);
            GetKeyAD.buttonText.overrideColorTags = false;
        }
        else
        {
            GetKeyAD.gameObject.GetComponent<MMTouchButton>().SetButtonInteractable(false);
            GetKeyAD.buttonText.overrideColorTags = true;
        }
    }

    void Reset()
    {
        choseChestGroup.interactable = false;
        choseChestGroup.alpha = 0;
        treasurePopupGroup.interactable = false;
        treasurePopupGroup.alpha = 0;
        ready = false;
        attempt = 0;
        collectedKeys = 0;

        // keys holds chest indices 1 to 3. Integer Random.Range excludes its max, so ran is 0 or 1
        // with equal odds.
        var keys = new List<int>() { 1, 2, 3 };
        var ran = UnityEngine.Random.Range(0, 2);
        if (ran == 0)
        {
            // One random chest from 1 to 3 gets the first treasure. The other two each get a
            // random treasure from index 1 up, never index 0, which needs at least two treasures.
            var key = keys[UnityEngine.Random.Range(0, keys.Count)];

            keys.Remove(key);
            chests[key].chestTreasure = chestTreasures[0];
            chests[key].FillTreasure(chestTreasures[0].icon, chestTreasures[0].count);

            chests[keys[0]].chestTreasure = chestTreasures[UnityEngine.Random.Range(1, chestTreasures.Count)];
            chests[keys[0]].FillTreasure(chests[keys[0]].chestTreasure.icon, chests[keys[0]].chestTreasure.count);

            chests[keys[1]].chestTreasure = chestTreasures[UnityEngine.Random.Range(1, chestTreasures.Count)];
            chests[keys[1]].FillTreasure(chests[keys[1]].chestTreasure.icon, chests[keys[1]].chestTreasure.count);
        }
        else
        {
            // Chests 0 and 1 get the first treasure, then one chest drawn from 1 to 3 gets a
            // treasure from index 1 up, replacing what it held.
            chests[0].chestTreasure = chestTreasures[0];
            chests[0].FillTreasure(chestTreasures[0].icon, chestTreasures[0].count);

            chests[1].chestTreasure = chestTreasures[0];
            chests[1].FillTreasure(chestTreasures[0].icon, chestTreasures[0].count);

            var key = keys[UnityEngine.Random.Range(0, keys.Count)];
            keys.Remove(key);
            chests[key].chestTreasure = chestTreasures[UnityEngine.Random.Range(1, chestTreasures.Count)];
            chests[key].FillTreasure(chests[key].chestTreasure.icon, chests[key].chestTreasure.count);
        }

        // Clears each chest's open flag and visuals for the new round.
        foreach (var chest in chests)
        {
            chest.ResetChest();
        }

        // Pauses the reusable no-thanks fade and hides the text at clear white.
        noThanksTween.Pause();
        noThanksText.color = UIColours.ClearWhite;
        noThanksText.gameObject.SetActive(false);

        bestRubies.gameObject.SetActive(false);
        bestRewardDone = false;
    }

    public void OpenChestRoom()
    {
        Reset();

        // Random.Range(-20, 60) yields -20 to 59, so 60 of 80 values (75%) take the first branch
        // and show the rubies badge.
        var indexBest = UnityEngine.Random.Range(-20, 60);
        if (indexBest >= 0)
        {
            bestRubies.gameObject.SetActive(true);
            bestTreasure = UIPlayer.Instance.templeInfo.FindChest(indexBest - 1);
        }
        else
        {
            bestTreasure = UIPlayer.Instance.templeInfo.FindChest(2);
            bestRubies.gameObject.SetActive(false);
        }

        // The saved progress for this best treasure supplies the starting key count.
        var chest = SaveManager.Instance.AskActiveChest(bestTreasure.GetID());
        collectedKeys = chest.keys;
        bestTreasureIcon.sprite = bestTreasure.GetSkinIcon();

        keysIcons.ForEach(delegate (RectTransform x) { x.GetComponent<Image>().color = Color.white; });

        // The first chest.keys icons fade to black over 0.5s, so keysIcons must have at least that
        // many entries.
        for (var i = 0; i < chest.keys; i++)
        {
            keysIcons[i].GetComponent<Image>().DOColor(Color.black, 0.5f).SetEase(Ease.OutQuad);
        }

        this.chestRoomGroup.gameObject.SetActive(true);
        this.chestRoomGroup.interactable = true;
        this.chestRoomGroup.blocksRaycasts = true;

        this.treasurePopupGroup.blocksRaycasts = false;
        this.treasurePopupGroup.interactable = false;

        // attempt and ready are set only once the room is fully visible, so taps during the fade
        // do nothing.
        this.chestRoomGroup.DOFade(1, 0.5f).SetEase(Ease.OutQuad).OnComplete(delegate ()
        {
            attempt = 2;
            ready = true;
            this.choseChestGroup.interactable = true;
            this.choseChestGroup.alpha = 1;
        });
    }

    /// <summary>
    /// Called from a chest's reveal. It grants the chest's count as gold through a PlayerAddItem
    /// event and flies the chest's icon into the popup. It also clears ready, so no other chest
    /// responds until ClosePopup's sequence completes.
    /// </summary>
    public void GiveTreasure(UIChest chest, float delay)
    {
        chest.goldIcon.gameObject.SetActive(true);

        this.treasurePopup.anchoredPosition = Vector2.zero;
        this.treasurePopup.localScale = Vector2.one * 0.1f;
        this.treasurePopupGroup.alpha = 0.0f;

        EventReward eventReward = new EventReward();
        eventReward.eventType = EventFactory.PlayerAddItem;
        Reward reward = new Reward();
        reward.factoryType = RewardFactory.Gold;
        reward.amount = chest.chestTreasure.count; 
        eventReward.rewards.Add(reward);
        EventFactory.Instance.FireEvent(EventCategory.Game, eventReward);

        // Check empty player. Save refund ruby's value
        long gold = UIManager.instance.GetResourcesData(UIManager.ResourcesData.Gold);
        // If gold reads 0 right after the reward event is fired, the chest's ruby price is saved
        // under the refund key.
        if (gold == 0)
        {
            SaveManager.Instance.SaveInt(UIPurchase.PurchaseType.EmptyRubySpendForChest.ToString(), 
                GameLogic.Instance.chestRubyPrice);
        }

        treasurePopup.GetComponent<FadeIn>().Play();
        this.treasurePopupIcon.sprite = chest.chestTreasure.icon;

        var popupGoldSizer = this.treasurePopupIcon.GetComponent<RectTransform>();
        // The popup icon fits the sprite's longer side to 150 and pads the shorter side by 50.
        // Example: a 200x100 sprite gives 150*100/200 = 75, so 150x125; a 100x200 sprite gives
        // 125x150.
        if (chest.chestTreasure.icon.rect.width > chest.chestTreasure.icon.rect.height)
        {

            var size = 150f * chest.chestTreasure.icon.rect.height / chest.chestTreasure.icon.rect.width;
            popupGoldSizer.sizeDelta = new Vector2(150, size + 50);
        }
        else
        {

            var size = 150f * chest.chestTreasure.icon.rect.width / chest.chestTreasure.icon.rect.height;
            popupGoldSizer.sizeDelta = new Vector2(size + 50, 150);
        }

        chest.goldIcon.transform.localScale = Vector3.one;
        Tween moveTween = chest.goldIcon.transform.DOMove(this.treasurePopupIcon.transform.position, 0.5f).SetDelayIfPlaying(delay);
        // The icon pulses to 1.5x and back, then shrinks to 0.5x while it flies to the popup icon.
        // It is then hidden, the rays start, and the popup scales from 0.1 to 1 and fades in. The
        // popup takes input only when all of this ends.
        DOTween.Sequence()
            .Append(chest.goldIcon.transform.DOScale(1.5f, 0.25f).SetLoops(2, LoopType.Yoyo))
            .Append(chest.goldIcon.transform.DOScale(0.5f, 0.3f).SetDelayIfPlaying(0.2f))
            .Join(moveTween)
            .AppendCallback(delegate ()
            {
                popupRays.Play();
                treasurePopup.GetComponent<FadeIn>().Play();
                chest.goldIcon.gameObject.SetActive(false);
            })
            .Append(this.treasurePopup.DOScale(1.0f, 0.15f))
            .Append(this.treasurePopupGroup.DOFade(1.0f, 0.25f))
            .OnComplete(delegate ()
            {
                this.treasurePopupGroup.blocksRaycasts = true;
                this.treasurePopupGroup.interactable = true;
                AudioManager.instance.PlayFinale();
            });

        Vibration.VibrateSuccess.Vibrate();

        // Compared by reference, so any chest that was dealt the first treasure counts.
        if (chest.chestTreasure == chestTreasures[0]) bestRewardDone = true;
        if (chest.chestTreasure.treasureName == "Keys")
        {
            EventManager.Instance.AddNewDuration(DurationIds.Keys, chest.chestTreasure.count);
        }

        // Only a treasure named exactly Keys adds to collectedKeys.
        collectedKeys += chest.chestTreasure.treasureName == "Keys" ? chest.chestTreasure.count : 0;

        this.ready = false;
        var collectTreasureTask = SafetyPlayfab.Instance.CollectTreasure(chest.chestTreasure.count, chest.chestTreasure.treasureName == "Keys");
    }

    public void ClosePopup()
    {
        // Hides the popup and puts it back at the 0.1 scale that GiveTreasure starts from; ready
        // is set again when the sequence completes.
        this.treasurePopupGroup.alpha = 0.0f;
        this.treasurePopupGroup.interactable = false;
        this.treasurePopupGroup.blocksRaycasts = false;
        this.treasurePopup.anchoredPosition = Vector2.zero;
        this.treasurePopup.localScale = Vector2.one * 0.1f;
        popupRays.Stop();

        Sequence seq = DOTween.Sequence();
        seq.OnComplete(delegate () { ready = true; });
        if (bestRewardDone)
        {
            // Best reward taken: the room is hidden at once, the no-thanks text fades in, and
            // after another 0.5s the room closes.
            chestRoomGroup.DOFade(0, 0.0f);
            seq.Insert(0, noThanksTween = noThanksText.DOFade(1, 0.3f).SetEase(Ease.Linear))
                .AppendInterval(0.5f)
                .AppendCallback(delegate () { this.CloseChestRoom(); });
        }
        else if (this.attempt == 0)
        {
            // No picks left: the no-thanks text is shown and faded in.
            noThanksText.gameObject.SetActive(true);
            seq.Insert(0, noThanksTween = noThanksText.DOFade(1, 0.3f).SetEase(Ease.Linear));
        }
        else
        {
            // Picks remain: the chest choices fade back in and accept input.
            this.choseChestGroup.interactable = true;
            this.choseChestGroup.DOFade(1.0f, 0.15f);
        }

        UIManager.instance.SaveChestRoomTime();
    }

    public void ShowOptions()
    {
        this.noThanksText.gameObject.SetActive(false);
        this.choseChestGroup.interactable = true;
        this.choseChestGroup.DOFade(1.0f, 0.15f);
    }

    public void AddKeys_Watch()
    {
        ADManager.ShowRewardedAd(AddKeys_Callback, AdsPlacement.Chest.ToString());
    }

    /// <summary>
    /// On success, logs a ChestAd event with the prefab name, the 1-based level, the current
    /// attempt and the best treasure's ID, then saves the ad-open time and the ShowAdsChest flag;
    /// attempt and keys are not changed here. On failure, the chest choices are shown again.
    /// </summary>
    public void AddKeys_Callback(bool success)
    {
        Debug.Log("Callback " + success);
        if (success)
        {
            var def = new ASObject();
            def["plefab"] = chestPrefab.name;
            def["level"] = (GameLogic.Instance.CurrentLevelIndex + 1).ToString();
            def["id"] = attempt.ToString();
            def["chestid"] = bestTreasure.GetID().ToString();
            SafetyPlayfab.ChestEvent("ChestAd", def);
            NativeApi.LogAF("ChestAd", def);

            UIManager.instance.SaveAdsOpenChestTime();
            SaveManager.Instance.SaveBool("ShowAdsChest", true);
        }
        else
        {
            if (this.attempt == 0)
            {
                this.noThanksText.gameObject.SetActive(false);
                this.choseChestGroup.interactable = true;
                this.choseChestGroup.DOFade(1.0f, 0.15f);
            }
            else
            {
                this.ShowOptions();
            }
        }
    }

    /// <summary>
    /// Chooses between the interstitial-ad path and a plain return home, then invokes
    /// onChestRoomClose in either case.
    /// </summary>
    public void CloseChestRoom()
    {
        var index = UnityEngine.Random.Range(0, 1);
        if (index == 1)
        {
            UITransition.Instance.ShowInterstitialPopup(true);
            ADManager.ShowInterstitialAd(AdsPlacement.Chest.ToString());
            MissionManager.Instance.Check<MissionWatchInterstitialAd>();
        }
        else
        {
            UITransition.Instance.Home(true);
        }

        onChestRoomClose.Invoke();
    }

    /// <summary>
    /// Opens the given chest without spending an attempt; its reveal ends in GiveTreasure.
    /// </summary>
    public void UnlockTreasure(UIChest chest)
    {
        chest.isDone = true;
        chest.OpenChest();
    }

    /// <summary>
    /// One entry of chestTreasures. Index 0 is the entry Reset places specially and GiveTreasure
    /// treats as the best reward. A treasureName of Keys also adds count to the key totals.
    /// </summary>
    [Serializable]
    public class ChestTreasure
    {
        public string treasureName;
        public Sprite icon;
        public int count;
    }
}
