/*
 * Defines Upgrade, a ScriptableObject holding an upgrade's level, values and grade prices.
 * UpgradesUI is the screen that shows the upgrade rows. Levels are stored in
 * Game.data.upgradesValue by index and mirrored in each slot's upgradeValue. Purchases go through
 * onUpgradePurchase, paid with coins or granted by a rewarded ad. AddRandomVideoUpgrade picks one
 * available upgrade to offer through the ad, and that upgrade is treated as unavailable for coins
 * until the ad pays out.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UpgradeIndexValues;
using HyperCasual.Runner;

[CreateAssetMenu(menuName = "Data/Upgrade")]
public class Upgrade : ScriptableObject
{
    [Serializable]
    public class Grade
    {
        public float value;
        public float price;
    }

    public string description;
    public int currentLevel;
    public float baseValue;
    public bool autoPrice = true;
    public float gradePrice;

    public int maxLevel;
    public List<Grade> grades = new List<Grade>() { new Grade { value = 0.2f, price = 200 }, new Grade { value = 0.4f, price = 400 }, new Grade { value = 0.6f, price = 600 }, new Grade { value = 0.8f, price = 800 } };

    public float GetAutoUpgradeValue()
    {
        // Adds 0.2 per level and clamps the result to 0–3. A baseValue of 0.5 at level 3 gives
        // 1.1.
        return Mathf.Clamp(baseValue + (currentLevel) * 0.2f, 0, 3);
    }
}

public class UpgradesUI : UIScreen
{
    public UIUpgradeSlot[] slots;

    public List<int> randomVideoUpgrades = new List<int>();
    public Action<Upgrade, int, bool> onUpgradePurchase;

    private float runButtonDelay = 0.1f;
    private Tween[] runButtonDelayTween;
    private int WatchADUpgradeIndex;

    public override void Start()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            // Slot i reads entry i, so slots and Game.data.upgradesValue must line up by index.
            slots[i].upgradeValue = Game.data.upgradesValue[i];

            // Copied so each handler keeps its own index. On every show, slot i runs after 0.1 × i
            // seconds, staggering the rows.
            int index = i;
            onShow += () =>
            {
                StartCoroutine(WaitCoroutine(() => { slots[index].Run(); }, runButtonDelay * index));
            };
        }

        // A coin purchase pays the price its row shows; an ad purchase raises the level for free.
        onUpgradePurchase += (upgrade, index, video) =>
        {
            if (!video)
                Game.data.coins -= (int)GetUpgradePrice(index);
            // The prefix increment writes the new level to both Game.data and the slot.
            slots[index].upgradeValue = ++Game.data.upgradesValue[index];
            UpdateUpgradeAvailability(index);
        };

        base.Start();
    }

    public void UpdateUpgradesAvailability()
    {
        for (int i = 0; i < slots.Length; i++)
            UpdateUpgradeAvailability(i);
    }

    /// <summary>
    /// An upgrade is available while it is below the maximum level and is not currently offered
    /// through the ad.
    /// </summary>
    public bool isUpgradeAvailable(int upgradeIndex)
    {
        int maxCount = ConstantValues.MaxUpgradeLevel();

        return (Game.data.upgradesValue[upgradeIndex] < maxCount)
            && !randomVideoUpgrades.Contains(upgradeIndex);
    }

    public void AddRandomVideoUpgrade()
    {
        var availableIndexes = new List<int>();

        // Only indexes 0 to 4 are considered.
        for (int i = 0; i < 5; i++)
        {
            if (isUpgradeAvailable(i))
                availableIndexes.Add(i);
        }

        // With nothing available, WatchADUpgradeIndex keeps its previous value.
        if (availableIndexes.Count > 0)
        {
            WatchADUpgradeIndex = availableIndexes[UnityEngine.Random.Range(0, availableIndexes.Count)];
            randomVideoUpgrades.Add(WatchADUpgradeIndex);
        }
    }

    public int GetAvailableUpgradesCount()
    {
        int count = 0;
        for (int i = 0; i < 5; i++)
            if (isUpgradeAvailable(i))
                count++;
        return count;
    }

    public void UpdateUpgradeAvailability(int i)
    {
        if (isUpgradeAvailable(i))
        {
            var gradePrice = GetUpgradePrice(i);

            slots[i].priceText.text = ((int)gradePrice).CommaSperated();
            slots[i].videoPriceText.text = ((int)gradePrice).CommaSperated();
            slots[i].videoNameText.text = slots[i].name;
            slots[i].nameText.text = slots[i].name;
            slots[i].levelText.text = slots[i].upgradeValue.ToString();
            Images.SetImageAlpha(slots[i].image, 1);

            slots[i].completeSlot.SetActive(false);
        }
        else
        {
            // Unavailable rows show "MAX" from level 5 and "-" otherwise; the price always shows
            // "-".
            slots[i].levelText.text = ((Game.data.upgradesValue[i]) >= 5) ? "MAX" : "-";
            slots[i].priceText.text = ((Game.data.upgradesValue[i]) >= 5) ? "-" : "-";
            slots[i].nameText.text = slots[i].name;
            Images.SetImageAlpha(slots[i].image, 0.5f);

            slots[i].completeSlot.SetActive(true);
        }
    }

    /// <summary>
    /// The price is (index + 1) × (level + 1) × 100. Index 2 at level 1 costs 3 × 2 × 100 = 600.
    /// </summary>
    private float GetUpgradePrice(int upgradeIndex)
    {
        float baseValue = upgradeIndex + 1;
        return baseValue * (Game.data.upgradesValue[upgradeIndex] + 1) * 100;
    }

    public virtual void PurchaseUpgrade(int i)
    {
        if (!isUpgradeAvailable(i))
            return;

        onUpgradePurchase?.Invoke(null, i, false);
    }

    public void GetUpgradeAD(int upgradeIndex)
    {
        // Only the row currently offered through the ad can start it.
        if(upgradeIndex == WatchADUpgradeIndex)
            ADManager.ShowRewardedAd(GetUpgradeADCallback, "UpgradeAvailable");
    }

    public virtual void GetUpgradeADCallback(bool success)
    {
        if (success)
        {
            // Emptying the list makes the offered upgrade available again before it is granted.
            randomVideoUpgrades.Clear();
            onUpgradePurchase?.Invoke(null, WatchADUpgradeIndex, true);
            GetComponentInParent<UIMenu>().HideBuyUpgradeAD();
        }
        else
        {
            GetComponentInParent<UIMenu>().HideBuyUpgradeAD();
        }
    }
}
