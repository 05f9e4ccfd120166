using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public partial class ADManager: MonoBehaviour
{
	public enum SendEventType
	{
		video_ads_available,
		video_ads_started,
		video_ads_watch,
		payment_succeed,
		rate_us,
		level_start,
		level_finish,
		skin_unlock
	}

	public enum SendEventADType
	{
		interstitial,
		rewarded,
		banner
	}
	
	public static ADManager instance;
	
	public bool verboseLogging = false;
	public bool buildDebug = false;
	public bool mediationDebug = false;
	public bool enableAds;
	
	private string interstitialAdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
	private string rewardedAdUnitId = "YOUR_REWARDED_AD_UNIT_ID";
	private string bannerADUnitId = "YOUR_BANNER_AD_UNIT_ID";

	private static float ADtimeStamp;
	private int retryAttempt;
	private int rewardedRetryAttempt;
	
	public static bool noadsEnabled;
	public static bool isADPlaying = false;
	public static event Action onNoAdsEnabled;
	public static event Action onNoAdsDisabled;

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}
		
		var loader = FindObjectOfType<Loading>();

		loader.CheckRemoteConfigValue();
		MaxSdk.SetVerboseLogging(verboseLogging);

		MaxSdkCallbacks.OnSdkInitializedEvent += sdkConfiguration =>
		{
			loader.ShowAppOpen();
			InitializeRewardedAds();
			
			#if UNITY_IOS
			if (buildDebug && mediationDebug)
				MaxSdk.ShowMediationDebugger();
			#endif
			#if !UNITY_IOS
			
			if (OpenGameData.Instance.GDPRConsent != null)
				if (OpenGameData.Instance.GDPRConsent.value=="accepted")
					MaxSdk.SetHasUserConsent(true);
				else
					MaxSdk.SetHasUserConsent(false);
			else
				MaxSdk.SetHasUserConsent(false);
			
			if (OpenGameData.Instance.ccpaconsent != null)
				if (OpenGameData.Instance.ccpaconsent.value == "true")
					MaxSdk.SetDoNotSell(true);
			
			if (OpenGameData.Instance.ageRestricted != null)
				if (OpenGameData.Instance.ageRestricted.value == "true") 
					MaxSdk.SetIsAgeRestrictedUser(true);
			
			#endif
		}; 
		MaxSdk.InitializeSdk();
		
		CheckNoAds();
		if (noadsEnabled)
		{
			enableAds = false;
			onNoAdsEnabled?.Invoke();
		}
		else
		{
			enableAds = true;
			onNoAdsDisabled?.Invoke();
		}
		
		SceneManager.activeSceneChanged += (current,next) => 
		{
			if(verboseLogging)
				Debug.Log("Banner clean");
		};
	}

	public static void CheckNoAds()
	{
		if (PlayerPrefs.GetInt("noAds") == 1)
		{
			noadsEnabled = true;
		}
	}

	public static void BuyNoAds()
	{
		noadsEnabled = true;
		
		if (PlayerPrefs.HasKey("noAds"))
			PlayerPrefs.SetInt("noAds", 1);
		else
			PlayerPrefs.SetInt("noAds",1);
		
		try
		{
			if (FirebaseAnalytics.Instance != null)
				FirebaseAnalytics.Instance.LogBoughtNoAds("success");
		}
		catch
		{
			Debug.LogError("can't send no_ads event");
		}
		
		MaxSdk.SetIsAgeRestrictedUser(false);
		MaxSdk.SetDoNotSell(false);
		MaxSdk.SetHasUserConsent(false);
		if (instance != null)
			instance.enableAds = false;
		onNoAdsEnabled?.Invoke();
	}
	
	public static void DisableNoAds()
	{
		noadsEnabled = false;
	
		if (PlayerPrefs.HasKey("noAds"))
			PlayerPrefs.SetInt("noAds", 0);
		else
			PlayerPrefs.SetInt("noAds",0);

		if (OpenGameData.Instance.ccpaconsent.value == "true")
			MaxSdk.SetDoNotSell(true);
		
		if (OpenGameData.Instance.ageRestricted.value == "true") 
			MaxSdk.SetIsAgeRestrictedUser(true);
		
		if (OpenGameData.Instance.GDPRConsent.value=="accepted")
			MaxSdk.SetHasUserConsent(true);
		else
			MaxSdk.SetHasUserConsent(false);
		
		if (instance != null)
			instance.enableAds = true;
		onNoAdsDisabled?.Invoke();
	}

	private static void ContinueGame()
	{
		if(isADPlaying)
			AudioManager.instance.SetVolumeLevel(AudioManager.instance.volumeLevel);
		
		if(isADPlaying)
			AudioManager.instance.MuteAllEffects();
		
		isADPlaying = false;
	}

	private static void PauseGame()
	{
		if(!isADPlaying && AudioManager.instance.volumeLevel != 0)
			AudioManager.instance.MuteAllEffects();
		
		if (isADPlaying) 
			AudioManager.instance.SetVolumeLevel(-80);

		isADPlaying = true;
	}
	// Initialize the Interstitial Ads
	
	public void InitializeInterstitialAds()
	{
		Debug.Log("interstitialAdUnitId = " + interstitialAdUnitId);
		interstitialPlacement = PlayerPrefs.GetInt("NextInterPlacementOpenLevel", 1).ToString();
		interstitialPlacement = "level_" + interstitialPlacement;
		
		Debug.Log("interstitialPlacement = " + interstitialPlacement);
		Debug.Log(" = " + interstitialPlacement);
		
		MaxSdkCallbacks.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
		MaxSdkCallbacks.OnInterstitialLoadFailedEvent += OnInterstitialFailedEvent;
		MaxSdkCallbacks.OnInterstitialHiddenEvent += OnInterstitialHidden;
		MaxSdkCallbacks.OnInterstitialDisplayedEvent += OnInterstitialWatched;
		MaxSdkCallbacks.OnInterstitialClickedEvent += OnInterstitialClicked;
		MaxSdkCallbacks.OnInterstitialAdFailedToDisplayEvent += OnInterstitialAdFailedToDisplayEvent;
		LoadInterstitial();
	}

	private string interstitialPlacement;
	
	private bool interstitialLastEventFired;
	private static Action onInterstitialHideCallback;
	
	private void OnInterstitialHidden(string adID)
	{
		ContinueGame();
		
		try
		{
			interstitialPlacement = PlayerPrefs.GetString("InterPlacement", OpenGameData.Instance.current_place);
		}
		catch
		{
			Debug.LogError("can't get InterPlacement");
		}

		AD_analytics.VideoWatch("interstitial", interstitialPlacement);
		SendEvent_ads(SendEventType.video_ads_watch, SendEventADType.interstitial, "level_" + interstitialPlacement, "watched");

		if (onInterstitialHideCallback != null)
			onInterstitialHideCallback.Invoke();
		onInterstitialHideCallback = null;

		interstitialLastEventFired = true;
	}

	private bool bannerShowed;
	
	private void OnInterstitialWatched(string adID)
	{
		interstitialLastEventFired = false;
		bannerShowed = false;
	}

	private void OnInterstitialClicked(string adID)
	{
		interstitialPlacement = PlayerPrefs.GetString("InterPlacement", OpenGameData.Instance.current_place);
		AD_analytics.VideoClick("interstitial", interstitialPlacement);
	}

	public static void ShowInterstitialAd(String adPlacement, Action onHideCallback = null)
	{
		try
		{
			if (OpenGameData.Instance.DebugLog != null && OpenGameData.Instance.DebugLog.value == "show")
				Hyperspace.DebugLog("AD   show inter " + adPlacement);
			
		}
		catch 
		{
			Debug.Log("Can't show");
		}
		
		try
		{
			if (FirebaseAnalytics.Instance != null)
				FirebaseAnalytics.Instance.LogAD("interstitial", "show");
			else
				Debug.Log("no_F");
		}
		catch { throw new FirebaseAnalytics.AnalyticsInitException("Send to analytics"); }

		onInterstitialHideCallback = onHideCallback;

		PlayerPrefs.SetString("InterPlacement", adPlacement);
		PlayerPrefs.Save();

		Debug.Log("SHOW INTER " + (Time.timeSinceLevelLoad > 120 ? 2 : 1).ToString());
		if (Time.timeSinceLevelLoad < 120)
			FirebaseAnalytics.Instance?.LogAD_ads("got2minPlay_barrel", $"Barrel-{(GameData.instance.apples > 8 ? "Full" : "Normal")}");

		MaxSdk.ShowInterstitial(instance.interstitialAdUnitId, adPlacement);
		PauseGame();
	}
	
	private void LoadInterstitial()
	{
		MaxSdk.LoadInterstitial(interstitialAdUnitId);
	}
	
	public void InitializeBannerAds()
	{
		Debug.Log("bannerADUnitId= " + bannerADUnitId);
		
		MaxSdkCallbacks.OnBannerAdLoadedEvent += OnBannerAdLoadedEvent;
		MaxSdkCallbacks.OnBannerAdLoadFailedEvent += OnBannerAdFailedEvent;
		MaxSdkCallbacks.OnBannerAdClickedEvent += OnBannerClicked;
		
		MaxSdk.CreateBanner(bannerADUnitId, MaxSdkBase.BannerPosition.BottomCenter);
		MaxSdk.SetBannerBackgroundColor(bannerADUnitId, new Color(0f,0f,0f,0f));
		CheckNoAds();

		DisableBanner();
	}
	
	public void DisableBanner()
	{
		MaxSdk.HideBanner(bannerADUnitId);
	}
	
	public void CreateBanner()
	{
		MaxSdk.ShowBanner(bannerADUnitId);
		CheckNoAds();
	}
	
	private void OnBannerClicked(string id)
	{
		AD_analytics.VideoClick("banner", timelyAd ? "timely" : "permanent");
	}

	// Initial the RewardedAD
	public void InitializeRewardedAds()
	{
		MaxSdkCallbacks.OnRewardedAdLoadedEvent += OnRewardedAdLoadedEvent;
		MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent += OnRewardedAdReceivedRewardEvent;
		MaxSdkCallbacks.OnRewardedAdHiddenEvent += OnRewardedHidden;
		MaxSdkCallbacks.OnRewardedAdDisplayedEvent += OnRewardedWatched;
		MaxSdkCallbacks.OnRewardedAdClickedEvent += OnRewardedClicked;
		MaxSdkCallbacks.OnRewardedAdLoadFailedEvent += OnRewardedAdFailedEvent;
		MaxSdkCallbacks.OnRewardedAdFailedToDisplayEvent += OnRewardedAdFailedToDisplayEvent;
		
		LoadRewardedAd();
	}
	
	private void OnRewardedClicked(string adID)
	{
		AD_analytics.VideoClick("rewarded", rewardVideoPlacement);
	}

	private string rewardVideoPlacement;
	private bool rewardRecived;
    private bool rewardLastEventFired = false;
	private UnityEngine.Events.UnityAction<bool> rewardedCallback;
    
    private void OnRewardedHidden(string adUnitId)
	{
		OnRewardedAdReceivedRewardEvent(adUnitId, new MaxSdkBase.Reward());
		LoadRewardedAd();
	}
	
	private void OnRewardedAdReceivedRewardEvent(string adUnitId, MaxSdkBase.Reward reward)
	{
		ContinueGame();
		
        if (rewardLastEventFired == true)
        {
            return;
        }

        rewardRecived = reward.Amount > 0;
        AD_analytics.VideoWatch("rewarded", rewardVideoPlacement);
		SendEvent_ads(SendEventType.video_ads_watch, SendEventADType.rewarded, "rewarded_" + rewardVideoPlacement, "watched");

        if (rewardedCallback != null)
			rewardedCallback.Invoke(rewardRecived);
		
		rewardRecived = false;
		rewardedCallback = null;

        rewardLastEventFired = true;
    }

	// Show the loaded Reward Video Ad Plaing
	public static void ShowRewardedAd(UnityEngine.Events.UnityAction<bool> callback, String adPlacement)
	{
		if (OpenGameData.Instance.DebugLog != null && OpenGameData.Instance.DebugLog.value == "show")
			Hyperspace.DebugLog($"AD   show rewarded '{adPlacement}' " + MaxSdk.IsRewardedAdReady(instance.rewardedAdUnitId));
		
		if (FirebaseAnalytics.Instance != null)
			FirebaseAnalytics.Instance.LogAD("rewarded", "show");
		else
		{
			Debug.Log("no_F");
		}

		instance.rewardedCallback = callback;
		instance.rewardRecived = false;
		instance.rewardLastEventFired = false;

		PlayerPrefs.SetString("RewPlacement", adPlacement);
		PlayerPrefs.Save();
		
		MaxSdk.ShowRewardedAd(instance.rewardedAdUnitId);
		
		FirebaseAnalytics.Instance?.LogAD_ads("got2minPlay_rewarded", $"Rewarded-{(GameData.instance.apples >= 8 ? "Full" : "Normal")}");
		
		instance.rewardVideoPlacement = adPlacement;
		PauseGame();
	}

	private void LoadRewardedAd()
	{
		MaxSdk.LoadRewardedAd(rewardedAdUnitId);
	}

	public static void SendEvent_ads(SendEventType event_type, SendEventADType ad_type, string ad_placement, string result)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("ad_placement", ad_placement);
			messageBox.Add("result", result);
			try
			{
				messageBox.Add("MAX", "true");
			}
			catch
			{
				;
			}

			if (event_type == SendEventType.skin_unlock)
			{
				Debug.Log("error send event");
			}
			FirebaseAnalytics.Instance.LogEvent("sdk_ad_" + ad_type.ToString() + "_" + event_type.ToString(), messageBox);
		}
		catch
		{
			Debug.Log("can't send sdk_ad_" + ad_type.ToString() + "_" + event_type.ToString() + "event");
		}
	}

	
	public static void SendEvent_LevelStart(int level, string levelName, int levelCount, string levelDiff, int level_loop, bool level_random, string level_type)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("level", level);
			messageBox.Add("levelName", levelName);
			messageBox.Add("levelCount", levelCount);
			messageBox.Add("levelDiff", levelDiff);
			messageBox.Add("level_loop", level_loop);
			messageBox.Add("level_random", level_random);
			messageBox.Add("level_type", level_type);
			FirebaseAnalytics.Instance.LogEvent(SendEventType.level_start.ToString(), messageBox);
		}
		catch
		{
			Debug.LogError("can't send " + SendEventType.level_start.ToString() + " event");
		}
	}

	public static void SendEvent_LevelFinish(int level, string levelName, int levelCount, string levelDiff, int level_loop, bool level_random, string level_type, string result, int progress, int time, int continueCount)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("level", level);
			messageBox.Add("levelName", levelName);
			messageBox.Add("levelCount", levelCount);
			messageBox.Add("levelDiff", levelDiff);
			messageBox.Add("level_loop", level_loop);
			messageBox.Add("level_random", level_random);
			messageBox.Add("level_type", level_type);
			messageBox.Add("result", result);
			messageBox.Add("progress", progress);
			messageBox.Add("time", time);
			messageBox.Add("continueCount", continueCount);
			FirebaseAnalytics.Instance.LogEvent(SendEventType.level_finish.ToString(), messageBox);
		}
		catch
		{
			Debug.LogError("can't send " + SendEventType.level_finish.ToString() + " event");
		}
	}

	public static void SendEvent_unlockSkin(string skinType, string skinName, string skinRarity, string unlockType)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("skinType", skinType);
			messageBox.Add("skinName", skinName);
			messageBox.Add("skinRarity", skinRarity);
			messageBox.Add("unlockType", unlockType);
			FirebaseAnalytics.Instance.LogEvent(SendEventType.skin_unlock.ToString(), messageBox);
		}
		catch
		{
			Debug.LogError("can't send " + SendEventType.skin_unlock.ToString() + " event");
		}
	}

	public static void SendEvent_gift(string giftType, string reward, int level)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("giftType", giftType);
			messageBox.Add("reward", reward);
			messageBox.Add("level", level);
			FirebaseAnalytics.Instance.LogEvent("gift", messageBox);
		}
		catch
		{
			Debug.LogError("can't send gift event");
		}
	}

	public static void SendEvent_unlockUpgrade(string upgradeName, int upgradeLevel, string unlockType)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("upgradeName", upgradeName);
			messageBox.Add("upgradeLevel", upgradeLevel);
			messageBox.Add("unlockType", unlockType);
			FirebaseAnalytics.Instance.LogEvent("upgrade_unlock", messageBox);
			FirebaseAnalytics.Instance.LogEvent(upgradeName + "_u_" + upgradeLevel.ToString(), messageBox);
		}
		catch
		{
			Debug.LogError("can't send upgrade_unlock event");
		}
	}

	public static void SendEvent_rateUs(string showReason, int rateResult)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("show_reason", showReason);
			messageBox.Add("rateResult", rateResult);
			FirebaseAnalytics.Instance.LogEvent("rate_us", messageBox);
		}
		catch
		{
			Debug.LogError("can't send rate_us event offline");
		}
	}

	public static void SendEvent_paymentSucceed(string inappID, string currency, float price, string inappType)
	{
		try
		{
			Dictionary<string, object> messageBox = new Dictionary<string, object>();
			messageBox.Add("inappID", inappID);
			messageBox.Add("currency", currency);
			messageBox.Add("price", price);
			messageBox.Add("inappType", inappType);
			FirebaseAnalytics.Instance.LogEvent("payment_succeed", messageBox);
		}
		catch
		{
			Debug.LogError("can't send payment_succeed event");
		}
	}

	public static void SendPurchaseEvent(UnityEngine.Purchasing.Product product)
	{
		if (OpenGameData.Instance == null)
		{
			return;
		}

        if(product.metadata.isoCurrencyCode == "USD")
		{
			FirebaseAnalytics.Instance.LogInAppPurchase((float)product.metadata.localizedPrice * 0.7f,
														product.metadata.isoCurrencyCode,
														product.metadata.localizedTitle,
														product.metadata.localizedDescription,
														product.transactionID,
                                                        product.metadata.localizedPrice.ToString());
	        
	        }
			
        else
		{
			FirebaseAnalytics.Instance.LogInAppPurchase((float)product.metadata.localizedPrice * 0.7f,
													product.metadata.isoCurrencyCode,
													product.metadata.localizedTitle,
													product.metadata.localizedDescription,
													product.transactionID,
													product.metadata.localizedPrice.ToString());
			}

    }

    public static bool iosRateUs()
    {
		return true;
    }
}
