// Stand-in for AppLovin MAX's MaxSdk: records calls; ads always load, and show at once (no network).
using System.Collections.Generic;
using UnityEngine;

public class MaxSdk : MaxSdkBase
{
    public static readonly List<string> Calls = new List<string>();
    private static readonly HashSet<string> loadedRewarded = new HashSet<string>();

    internal static void ResetStandIn()
    {
        Calls.Clear();
        loadedRewarded.Clear();
    }

    private static void Record(string entry)
    {
        ServiceStandIns.Record(Calls, "MaxSdk." + entry);
    }

    public static void InitializeSdk()
    {
        Record("InitializeSdk()");
        ServiceStandIns.Later(() => MaxSdkCallbacks.SdkInitialized(new SdkConfiguration()));
    }

    public static void SetVerboseLogging(bool enabled) => Record($"SetVerboseLogging({enabled})");
    public static void SetHasUserConsent(bool consent) => Record($"SetHasUserConsent({consent})");
    public static void SetDoNotSell(bool doNotSell) => Record($"SetDoNotSell({doNotSell})");
    public static void SetIsAgeRestrictedUser(bool restricted) => Record($"SetIsAgeRestrictedUser({restricted})");

    public static void LoadInterstitial(string adUnitId)
    {
        Record($"LoadInterstitial({adUnitId})");
        ServiceStandIns.Later(() => MaxSdkCallbacks.InterstitialLoaded(adUnitId));
    }

    public static void ShowInterstitial(string adUnitId, string placement)
    {
        Record($"ShowInterstitial({adUnitId}, {placement})");
        // Raised even when nothing was loaded; the real SDK only shows an interstitial that is
        // ready.
        ServiceStandIns.Later(() => MaxSdkCallbacks.InterstitialShown(adUnitId));
    }

    public static void LoadRewardedAd(string adUnitId)
    {
        Record($"LoadRewardedAd({adUnitId})");
        ServiceStandIns.Later(() =>
        {
            loadedRewarded.Add(adUnitId);
            MaxSdkCallbacks.RewardedLoaded(adUnitId);
        });
    }

    public static bool IsRewardedAdReady(string adUnitId) => loadedRewarded.Contains(adUnitId);

    public static void ShowRewardedAd(string adUnitId)
    {
        Record($"ShowRewardedAd({adUnitId})");
        loadedRewarded.Remove(adUnitId);
        // Shows even if not ready, and the reward always has label "reward" and amount 1, where
        // the real SDK pays the ad unit's configured reward.
        ServiceStandIns.Later(() => MaxSdkCallbacks.RewardedShown(adUnitId, new Reward { Label = "reward", Amount = 1 }));
    }

    public static void ShowAppOpenAd(string adUnitId) => Record($"ShowAppOpenAd({adUnitId})");

    public static void CreateBanner(string adUnitId, BannerPosition position)
    {
        Record($"CreateBanner({adUnitId}, {position})");
        ServiceStandIns.Later(() => MaxSdkCallbacks.BannerLoaded(adUnitId));
    }

    public static void SetBannerBackgroundColor(string adUnitId, Color color) => Record($"SetBannerBackgroundColor({adUnitId}, {color})");
    public static void ShowBanner(string adUnitId) => Record($"ShowBanner({adUnitId})");
    public static void HideBanner(string adUnitId) => Record($"HideBanner({adUnitId})");
}
