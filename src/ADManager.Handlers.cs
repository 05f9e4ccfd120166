/*
 * Handles the events of loading and showing ads, and shares the retry counters, callbacks and
 * placements with the rest of ADManager. A successful load resets its retry count and reports the
 * ad as available. A failed load retries after a growing delay. A failed display resumes the game,
 * reports the failure, runs the pending callback once and starts a new load.
 */
using System;

public partial class ADManager
{
	/// <summary>
	/// This picks the banner placement label, "timely" or "permanent", for the reported events.
	/// </summary>
	private bool timelyAd;

	private void OnInterstitialLoadedEvent(string adUnitId)
	{
		retryAttempt = 0;
		SendEvent_ads(SendEventType.video_ads_available, SendEventADType.interstitial, interstitialPlacement, "loaded");
	}

	private void OnInterstitialFailedEvent(string adUnitId, int errorCode)
	{
		retryAttempt++;
		// The delay is 2 to the power of the attempt count, capped at 6: 2 seconds after the first
		// failure, 4 after the second, and 64 from the sixth on.
		Invoke(nameof(LoadInterstitial), (float)Math.Pow(2, Math.Min(6, retryAttempt)));
	}

	private void OnInterstitialAdFailedToDisplayEvent(string adUnitId, int errorCode)
	{
		ContinueGame();
		SendEvent_ads(SendEventType.video_ads_watch, SendEventADType.interstitial, interstitialPlacement, "failed");

		// The callback is cleared after it runs, so it fires once per ad even if more events
		// arrive.
		if (onInterstitialHideCallback != null)
			onInterstitialHideCallback.Invoke();
		onInterstitialHideCallback = null;

		LoadInterstitial();
	}

	private void OnBannerAdLoadedEvent(string adUnitId)
	{
		SendEvent_ads(SendEventType.video_ads_available, SendEventADType.banner, timelyAd ? "timely" : "permanent", "loaded");
	}

	private void OnBannerAdFailedEvent(string adUnitId, int errorCode)
	{
		SendEvent_ads(SendEventType.video_ads_available, SendEventADType.banner, timelyAd ? "timely" : "permanent", "failed");
	}

	private void OnRewardedAdLoadedEvent(string adUnitId)
	{
		rewardedRetryAttempt = 0;
		SendEvent_ads(SendEventType.video_ads_available, SendEventADType.rewarded, "rewarded_" + rewardVideoPlacement, "loaded");
	}

	private void OnRewardedWatched(string adUnitId)
	{
		SendEvent_ads(SendEventType.video_ads_started, SendEventADType.rewarded, "rewarded_" + rewardVideoPlacement, "started");
	}

	private void OnRewardedAdFailedEvent(string adUnitId, int errorCode)
	{
		rewardedRetryAttempt++;
		Invoke(nameof(LoadRewardedAd), (float)Math.Pow(2, Math.Min(6, rewardedRetryAttempt)));
	}

	private void OnRewardedAdFailedToDisplayEvent(string adUnitId, int errorCode)
	{
		ContinueGame();
		SendEvent_ads(SendEventType.video_ads_watch, SendEventADType.rewarded, "rewarded_" + rewardVideoPlacement, "failed");

		// Passing false tells the caller that no reward was earned.
		if (rewardedCallback != null)
			rewardedCallback.Invoke(false);
		rewardedCallback = null;

		LoadRewardedAd();
	}
}
