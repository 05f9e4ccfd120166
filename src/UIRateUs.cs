/*
 * Shows a rating prompt. Picking a star stores the rating and reveals the rate button. Pressing it
 * opens RateUsLink, stores the rating time in the profile and closes the screen. Show sets a
 * cooldown that OwnUserRatingIsAvailable checks. Hide records the level and adds one to an attempt
 * count kept in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIRateUs : UIScreen
{
    [SerializeField]
    public string RateUsLink;
    
    [SerializeField]
    public List<RectTransform> stars;

    [SerializeField]
    public Button rateUsButton;

    private int rating;
    private int totalCount;
    private float lastRateUsTime;

    public void SetStar(int index)
    {
        // The index starts at 0, so the third star gives a rating of 3.
        rating = index + 1;
        rateUsButton.gameObject.SetActive(true);
        index++;

        // Each star takes the counter and then lowers it. Stars before the rating grow to 1.3 and
        // the rest reset. For example, index 2 enlarges the first three stars.
        stars.ForEach(x => x.localScale = index-- > 0 ? Vector3.one * 1.3f : Vector3.one);
    }

    public void RateUs()
    {
        Application.OpenURL(RateUsLink);
        UISave.instance.progress.profile.rateUsDate = Utils.CurrentUnixTime;
        totalCount++;
        UISave.SaveProfile();
        Hide();
    }

    public bool RateUsAvaialble()
    {
        // Only a rating above 4 qualifies.
        bool rateUsIsAvailable = rating > 4 && OwnUserRatingIsAvailable();
        return rateUsIsAvailable;
    }

    public override void Show()
    {
        base.Show();
        rateUsButton.gameObject.SetActive(false);

        int level = PlayerMovement.instance.progress.level;
        if (OwnUserRatingIsAvailable() == false)
        {
            int attempts = PlayerPrefs.GetInt("RateUsAttempts", 0);
            // The first attempt waits level^0.65 / 3 hours, so level 10 gives about 1.49 hours.
            // Later attempts wait 2 hours. The hours are then multiplied by 3600.
            float rateUsCooldownHrs = attempts == 0 ? Mathf.Pow(level, 0.65f) / 3 : 2;
            lastRateUsTime = Utils.CurrentUnixTime + rateUsCooldownHrs * 60 * 60;
        }
        else
            lastRateUsTime = 0;
    }

    public override void Hide()
    {
        int level = PlayerMovement.instance.progress.level;
        UISave.instance.progress.profile.lastRateUsLevel = level;

        AddAttempts();
        
        base.Hide();
        UISave.SaveProfile();
    }

    public void AddAttempts()
    {
        // A missing key counts as 0.
        PlayerPrefs.SetInt("RateUsAttempts", PlayerPrefs.GetInt("RateUsAttempts", 0) + 1);
    }

    /// <summary>
    /// The game's own prompt may ask while the player has not rated yet and the cooldown set by
    /// Show has passed.
    /// </summary>
    public bool OwnUserRatingIsAvailable()
    {
        return UISave.instance.progress.profile.rateUsDate == 0 && Utils.CurrentUnixTime >= lastRateUsTime;
    }


}
