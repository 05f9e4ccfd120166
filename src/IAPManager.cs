/*
 * Wraps Unity IAP for the single no-ads product. Start keeps the object across scenes unless
 * no-ads is already on. InitializePurchasing registers the product, and Unity IAP then hands the
 * controller to OnInitialized, which stores it in static fields. Buy and restore requests set busy
 * flags that block repeats until ProcessPurchase, OnPurchaseFailed or the restore callback clears
 * them. A completed no-ads purchase or a successful restore calls ADManager.BuyNoAds, which saves
 * the flag and raises onNoAdsEnabled.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Events;

public class IAPManager: MonoBehaviour, IStoreListener
{
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	public static IAPManager IAPCustomManager;
	private static string noadsProductID = "noAds";
	
	/// <summary>
	/// Each flag is true from a request until its result arrives; while either is set, new requests
	/// and InitializePurchasing return early.
	/// </summary>
	private bool buyProductEventCatched = false;
	private bool restoreEventCached = false;

	private void Start()
	{
		if (!ADManager.noadsEnabled)
		{
			if (IAPCustomManager == null)
				IAPCustomManager = this;

			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(IAPCustomManager.gameObject);
			IAPCustomManager = null;
		}
	}

	public void InitializePurchasing()
	{
		if (IsInitialized() || restoreEventCached || buyProductEventCatched)
		{
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		// The product is registered as Consumable, so ownership is kept by the noAds PlayerPrefs
		// key that ADManager.BuyNoAds writes.
		builder.AddProduct(noadsProductID, ProductType.Consumable);

		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized()
	{
		// Both references are set only in OnInitialized, so this stays false until Unity IAP
		// initialization succeeds.
		return m_StoreController != null 
		       && m_StoreExtensionProvider != null;
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		if (OpenGameData.Instance != null)
		{
			Product product1 = m_StoreController.products.WithID(noadsProductID);
			OpenGameData.Instance.noAdsPrice = product1.metadata.localizedPriceString;
			
			Debug.Log("product1 currency = " + product1.metadata.isoCurrencyCode + "   price = " + product1.metadata.localizedPrice);
		}
		else
		{
			Debug.Log("can't take OpenDataGame instance");
		}

		foreach(Product product in m_StoreController.products.all)
			Debug.LogFormat("{0} = {1}", product.metadata.localizedTitle, product.metadata.isoCurrencyCode + ": " +
				product.metadata.localizedPrice.ToString());

		Debug.Log("Purchasing Initialaized succsessfull");
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		restoreEventCached = false;
		buyProductEventCatched = false;
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Both flags are cleared first, so a new request is possible whichever product arrived.
		restoreEventCached = false;
		buyProductEventCatched = false;
		
		try
		{
			FirebaseAnalytics.Instance.LogPurchase(args.purchasedProduct.definition.id, (float)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode);
		}
		catch
		{
			Debug.LogWarningFormat("can't send result {0}", args.purchasedProduct.definition.id);
		}
		// Only the no-ads id unlocks anything; other products are logged and still reported
		// Complete, so the store finishes their transaction.
		if (String.Equals(args.purchasedProduct.definition.id, noadsProductID, StringComparison.Ordinal))
		{
			Debug.Log("Purchase completed Success");
			FirebaseAnalytics.Instance.LogBuy(noadsProductID, 1);
			ADManager.SendPurchaseEvent(args.purchasedProduct);
			ADManager.BuyNoAds();

			// Once no-ads is owned, this object is removed, just as Start removes it when no-ads
			// is already on.
			Destroy(IAPCustomManager.gameObject);
		}

		return PurchaseProcessingResult.Complete;
	}

	public void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			if(buyProductEventCatched)
			{
				return;
			}

			// The flag is set before the async purchase, so taps are ignored until ProcessPurchase
			// or OnPurchaseFailed resets it.
			buyProductEventCatched = true;
			
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase)
			{
				Debug.LogFormat("Purchasing product asychronously: '{0}'", product.definition.id);
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.LogWarningFormat("Product not availible", productId);
				m_StoreController.InitiatePurchase(product);
			}
		}
		else
		{
			Debug.LogWarningFormat("No initialize", productId);
			// This starts initialization instead of buying; the purchase must be requested again
			// after OnInitialized.
			InitializePurchasing();
		}
	}

	public void RestorePurchases()
	{
		// Restore runs only on iOS and macOS players and in the macOS editor, through the Apple
		// extension.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ||
		    Application.platform == RuntimePlatform.OSXEditor)
		{
			if(restoreEventCached)
			{
				return;
			}

			restoreEventCached = true;

			m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
			{
				restoreEventCached = false;
				
				if (result)
				{
					Debug.Log("Transaction restore success");
					FirebaseAnalytics.Instance.LogEvent("restore_purchase", new System.Collections.Generic.Dictionary<string, object>
					{
						{ "rewardID", "test_NoAds"},
						{ "result", "success" }
					});

					// The extra success or fail event is sent only when no-ads was off before this
					// restore.
					if (!ADManager.noadsEnabled)
					{
						FirebaseAnalytics.Instance.LogEvent("restore_purchase_success", new System.Collections.Generic.Dictionary<string, object>()
						{
							{ "buyResult", "success" }
						});
					}
					ADManager.BuyNoAds();
				}
				else
				{
					Debug.LogWarning("Transaction restore failed");
					FirebaseAnalytics.Instance.LogEvent("restore_purchase", new System.Collections.Generic.Dictionary<string, object>
					{
						{ "rewardID", "test_NoAds"},
						{ "result", "failed" }
					});

					if (!ADManager.noadsEnabled)
					{
						FirebaseAnalytics.Instance.LogEvent("restore_purchase_fail", new System.Collections.Generic.Dictionary<string, object>()
						{
							{ "buyResult", "fail" }
						});
					}
				}
			});

			// The start event is sent as the restore begins, again only while no-ads is off.
			if (!ADManager.noadsEnabled)
			{
				FirebaseAnalytics.Instance.LogEvent("restore_purchase_start", new System.Collections.Generic.Dictionary<string, object>()
				{
					{ "buyResult", "click" }
				});
			}
		}
		else
			Debug.LogWarning("Restore purchase supports only on the Apple devices and OSX");
	}
}
