/*
 * Holds a pending offline coin reward between showing it and claiming it. OfflineEarnings stores
 * the amount, shows it with its double and opens the panel. Give credits either the double or the
 * plain amount, then hides the panel, while Initialize credits whatever is pending without the
 * panel. Every claim zeroes the stored amount, so a second claim adds nothing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIOfflineEarnings : MonoBehaviour
{
    public CanvasGroup offlineEarningsGroup;
    public TextMeshProUGUI earningsText;
    public TextMeshProUGUI earningsForVideoText;
    public RectTransform rays;
    public UIFlyCoin flyCoin;
    private int offlineEaringsCoins;

    public void Initialize()
    {
        Inventory.Coins += offlineEaringsCoins;
        // The 11-coin flight is only visual; the credited amount is the stored total.
        flyCoin.animationCurve = AnimationCurve.EaseInOut(0f, 0.1f, 1f, 0.1f);
        flyCoin.Fly(11, new Vector3(7.5f, -7.35f, 0f), null);
        offlineEaringsCoins = 0;
    }

    public void OfflineEarnings(int coins)
    {
        offlineEaringsCoins = coins;
        earningsText.text = Utility.ToCurrencyString(coins, true);
        earningsForVideoText.text = Utility.ToCurrencyString(coins * 2, true);
        offlineEarningsGroup.alpha = 1;
        offlineEarningsGroup.interactable = true;
        offlineEarningsGroup.blocksRaycasts = true;

        rays.DOScale(1.1f, 0.75f).SetLoops(-1, LoopType.Yoyo);
    }

    public void Give(bool video)
    {
        if (video)
        {
            // For example, 150 pending credits 300, shown as floating text instead of a coin
            // flight.
            int coins = offlineEaringsCoins * 2;
            offlineEaringsCoins = 0;
            Inventory.Coins += coins;
            UIFlyingText.Show(coins);
            LevelController.Instance._UI.UpdateMoneyText(true);
            LoggingManager.instance?.LogRewardVideoAd("Gift_From_Mine_Character");
        }
        else
        {
            Inventory.Coins += offlineEaringsCoins;
            flyCoin.animationCurve = AnimationCurve.EaseInOut(0f, 0.1f, 1f, 0.1f);
            flyCoin.Fly(offlineEaringsCoins, new Vector3(2, 10.8f, 0f), null);
            offlineEaringsCoins = 0;
        }

        offlineEarningsGroup.alpha = 0;
        offlineEarningsGroup.interactable = false;
        offlineEarningsGroup.blocksRaycasts = false;
    }
}
