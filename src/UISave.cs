/*
 * Only the rate-us time and level are persisted here. SaveProfile goes through the static
 * instance, so an Awake must have run before it is called.
 */
using UnityEngine;

/// <summary>
/// The player's saved progress. The profile is read from PlayerPrefs in Awake and written by
/// SaveProfile.
/// </summary>
public class UISave : MonoBehaviour
{
    [System.Serializable]
    public class Profile
    {
        public long rateUsDate;
        public int lastRateUsLevel;
    }

    [System.Serializable]
    public class Progress
    {
        public int xpBoost;
        public Profile profile = new Profile();
    }

    public static UISave instance;

    public Progress progress = new Progress();

    private void Awake()
    {
        instance = this;

        // PlayerPrefs holds no 64-bit integers, so the long goes through a string; a value that
        // fails to parse leaves rateUsDate at 0.
        long.TryParse(PlayerPrefs.GetString("RateUsDate", "0"), out progress.profile.rateUsDate);
        progress.profile.lastRateUsLevel = PlayerPrefs.GetInt("LastRateUsLevel", 0);
    }

    public static void SaveProfile()
    {
        PlayerPrefs.SetString("RateUsDate", instance.progress.profile.rateUsDate.ToString());
        PlayerPrefs.SetInt("LastRateUsLevel", instance.progress.profile.lastRateUsLevel);
        PlayerPrefs.Save();
    }
}
