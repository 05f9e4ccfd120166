// Stand-in for AppLovin MAX's MaxSdkCallbacks: the legacy flat events, raised by the MaxSdk stand-in.
using System;

public static class MaxSdkCallbacks
{
    public static event Action<MaxSdkBase.SdkConfiguration> OnSdkInitializedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    /// <summary>
    /// This stub never raises the failed or clicked events, which the real SDK raises on load or
    /// display errors and on taps.
    /// </summary>
    public static event Action<string, int> OnInterstitialLoadFailedEvent;
    public static event Action<string> OnInterstitialDisplayedEvent;
    public static event Action<string> OnInterstitialHiddenEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string, int> OnInterstitialAdFailedToDisplayEvent;

    public static event Action<string> OnBannerAdLoadedEvent;
    public static event Action<string, int> OnBannerAdLoadFailedEvent;
    public static event Action<string> OnBannerAdClickedEvent;

    public static event Action<string> OnRewardedAdLoadedEvent;
    public static event Action<string, int> OnRewardedAdLoadFailedEvent;
    public static event Action<string> OnRewardedAdDisplayedEvent;
    public static event Action<string, MaxSdkBase.Reward> OnRewardedAdReceivedRewardEvent;
    public static event Action<string> OnRewardedAdHiddenEvent;
    public static event Action<string> OnRewardedAdClickedEvent;
    public static event Action<string, int> OnRewardedAdFailedToDisplayEvent;

    internal static void SdkInitialized(MaxSdkBase.SdkConfiguration configuration) => OnSdkInitializedEvent?.Invoke(configuration);
    internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);
    internal static void RewardedLoaded(string adUnitId) => OnRewardedAdLoadedEvent?.Invoke(adUnitId);
    internal static void BannerLoaded(string adUnitId) => OnBannerAdLoadedEvent?.Invoke(adUnitId);

    /// <summary>
    /// Displayed and hidden fire back to back here; the real SDK raises hidden only when the user
    /// closes the ad.
    /// </summary>
    internal static void InterstitialShown(string adUnitId)
    {
        OnInterstitialDisplayedEvent?.Invoke(adUnitId);
        OnInterstitialHiddenEvent?.Invoke(adUnitId);
    }

    internal static void RewardedShown(string adUnitId, MaxSdkBase.Reward reward)
    {
        OnRewardedAdDisplayedEvent?.Invoke(adUnitId);
        OnRewardedAdReceivedRewardEvent?.Invoke(adUnitId, reward);
        OnRewardedAdHiddenEvent?.Invoke(adUnitId);
    }

    internal static void ResetStandIn()
    {
        OnSdkInitializedEvent = null;
        OnInterstitialLoadedEvent = null;
        OnInterstitialLoadFailedEvent = null;
        OnInterstitialDisplayedEvent = null;
        OnInterstitialHiddenEvent = null;
        OnInterstitialClickedEvent = null;
        OnInterstitialAdFailedToDisplayEvent = null;
        OnBannerAdLoadedEvent = null;
        OnBannerAdLoadFailedEvent = null;
        OnBannerAdClickedEvent = null;
        OnRewardedAdLoadedEvent = null;
        OnRewardedAdLoadFailedEvent = null;
        OnRewardedAdDisplayedEvent = null;
        OnRewardedAdReceivedRewardEvent = null;
        OnRewardedAdHiddenEvent = null;
        OnRewardedAdClickedEvent = null;
        OnRewardedAdFailedToDisplayEvent = null;
    }
}
