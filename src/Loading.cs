/*
 * Loading-screen component that restores the remote config parameters from PlayerPrefs and shows
 * an app-open ad unless ads are disabled.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
	private void Start()
	{
	}

	private IEnumerator LoadingCoroutine()
	{
		return null;
	}

	public void GDPRLinks()
	{
	}

	public void ShowGDPR()
	{
	}

	public void AgreeGDPR()
	{
	}

	public Slider loadingSlider;
	public CanvasGroup gdpr;
	private bool waitForGdpr;
	public float timeOut;
	public string appOpenAdUnitId = "YOUR_APP_OPEN_AD_UNIT_ID";

	// The remote config answers are kept in prefs under their names.
	public void CheckRemoteConfigValue()
	{
		OpenGameData data = OpenGameData.Instance;
		ReadRemoteValue(data.GDPRConsent, "GDPRConsent");
		ReadRemoteValue(data.ccpaconsent, "ccpaconsent");
		ReadRemoteValue(data.ageRestricted, "ageRestricted");
		ReadRemoteValue(data.DebugLog, "DebugLog");
	}

	private void ReadRemoteValue(OpenGameData.Parameter parameter, string key)
	{
		// Only overwrites when the key exists, so a missing pref leaves the parameter's current
		// value unchanged.
		if (PlayerPrefs.HasKey(key))
			parameter.value = PlayerPrefs.GetString(key);
	}

	public void ShowAppOpen()
	{
		// Skipped entirely once no-ads is enabled.
		if (!ADManager.noadsEnabled)
			MaxSdk.ShowAppOpenAd(appOpenAdUnitId);
	}
}
