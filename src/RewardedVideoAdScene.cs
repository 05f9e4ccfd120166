using UnityEngine;
using AudienceNetwork;
using UnityEngine.UI;

public class RewardedVideoAdScene : BaseScene
{
	private RewardedVideoAd rewardedVideoAd;
	private bool isLoaded;
	private bool didClose;

	public Text statusLabel;


	private void Awake()
	{
		AudienceNetworkAds.Initialize();	
	}

	public void LoadRewardedVideo()
	{
		if (this.rewardedVideoAd != null)
		{
			this.rewardedVideoAd.Dispose();
		}

		#if UNITY_ANDROID
		this.rewardedVideoAd = new RewardedVideoAd(adsTokens.rewarded_video_placementID);
		#else
		this.rewardedVideoAd = new RewardedVideoAd(adsTokens.rewarded_video_IOS);
		#endif
		this.rewardedVideoAd.Register(this.gameObject);

		// Set delegates for logging success and error.
		this.rewardedVideoAd.RewardedVideoAdDidLoad = delegate()
		{
			Debug.Log("RewardedVideo ad loaded.");
			this.isLoaded = true;
			StartCoroutine(ShowAdsInDelay(0.25f));
		};
		this.rewardedVideoAd.RewardedVideoAdDidFailWithError = delegate(string error)
		{
			Debug.Log("RewardedVideo ad failed to load with error: " + error);
		};
		this.rewardedVideoAd.RewardedVideoAdWillLogImpression = delegate()
		{
			Debug.Log("RewardedVideo ad logged impression.");
		};
		this.rewardedVideoAd.RewardedVideoAdDidClick = delegate()
		{
			Debug.Log("RewardedVideo ad clicked.");
		};

		// Set a delegate for when the rewarded video ad has been watched to completion.
		// Use this to reward the user for watching the ad to completion.
		this.rewardedVideoAd.RewardedVideoAdComplete = delegate()
		{
			Debug.Log("Rewarded video ad completed. Applying reward.");
			didClose = true;
			NextScene();
		};

		// Initiate the request to load the ad.
		this.rewardedVideoAd.LoadAd();

		// Update the UI to reflect the changes.
		this.statusLabel.text = "Ad Loading";
	}

	public void ShowRewardedVideo()
	{
		if (this.rewardedVideoAd != null)
		{
			// Show the ad
			this.rewardedVideoAd.Show();
		}
		else
		{
			// Update the UI to reflect the changes.
			statusLabel.text = "Ad not loaded. Click load to request an ad.";
		}
	}

	void OnDestroy()
	{
		#if UNITY_ANDROID
		this.rewardedVideoAd?.Dispose();
		#endif
	}

	public void NextScene()
	{
		Invoke("Loading", 0.05f);
	}
}
