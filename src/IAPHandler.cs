/*
 * Connects the no-ads button to the store and to ADManager. On start it asks IAPManager to begin
 * purchasing, then subscribes one ADManager event that toggles the button's CanvasGroup. Buy and
 * restore taps are passed straight to IAPManager.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPHandler: MonoBehaviour
{
	public CanvasGroup noAdsbuttonCanvas;

	private void Start()
	{
		FindObjectOfType<IAPManager>().InitializePurchasing();
		// Only one handler is subscribed, and the no-ads state at start decides which; OnDestroy
		// removes both, since removing a handler that was never added does nothing.
		if (ADManager.noadsEnabled)
			ADManager.onNoAdsDisabled += ShowNoAdsButton;
		else
			ADManager.onNoAdsEnabled += HideNoAdsButton;
	}

	public void BuyNoAds(string noadsID)
	{
		Debug.Log("buy noAds");
		FindObjectOfType<IAPManager>().BuyProductID(noadsID);
	}

	public void CancelNoAds()
	{
	}

	public void RestoreNoADS()
	{
		FindObjectOfType<IAPManager>().RestorePurchases();
	}

	public void HideNoAdsButton()
	{
		noAdsbuttonCanvas.alpha = 0f;
		noAdsbuttonCanvas.blocksRaycasts = false;
		noAdsbuttonCanvas.interactable = false;
	}

	public void ShowNoAdsButton()
	{
		noAdsbuttonCanvas.alpha = 1f;
		noAdsbuttonCanvas.blocksRaycasts = true;
		noAdsbuttonCanvas.interactable = true;
	}

	public void OnDestroy()
	{
		ADManager.onNoAdsDisabled -= ShowNoAdsButton;
		ADManager.onNoAdsEnabled -= HideNoAdsButton;
	}
}
