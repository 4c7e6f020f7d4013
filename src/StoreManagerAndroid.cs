/*
 * Runs Google Play in-app billing for track purchases through the GoogleIAB plugin and keeps
 * StoreManagerBase's shared purchase flags in step with it. Awake loads the saved flags, sets
 * Instance and starts billing, and the handlers subscribed in OnEnable receive the plugin's
 * results. Once the network is verified, Update starts an inventory query. A successful query
 * stores the product list and the completed purchases and sets a flag for each owned SKU.
 * Purchases go out through PurchaseProduct and come back in PurchaseSucceededEvent, which sets the
 * flags and refreshes the store UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreManagerAndroid : StoreManagerBase
{
	/// <summary>
	/// Passed to GoogleIAB.init in Awake.
	/// </summary>
	private const string ANDROID_STORE_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private bool _isBillingSupported;
	/// <summary>
	/// True while a queryInventory request is pending, so Update does not send another one.
	/// </summary>
	private bool _isGettingStoreData;
	private static StoreManagerAndroid _instance;

	public bool AreAndroidProductsDataAvailable { get; private set; }
	public List<GoogleSkuInfo> AvailableProducts { get; private set; }
	public List<GooglePurchase> PurchasesCompleted { get; private set; }

	public static StoreManagerAndroid Instance
	{
		get { return _instance; }
	}

	protected override void Awake()
	{
		// base.Awake loads the purchase flags from PlayerPrefs before billing starts.
		base.Awake();
		_instance = this;
		// Kept across scene loads so the billing event handlers and Instance survive.
		DontDestroyOnLoad(gameObject);

		GoogleIAB.enableLogging(false);
		GoogleIAB.init(ANDROID_STORE_KEY);
		GoogleIAB.setAutoVerifySignatures(true);
	}

	private void OnEnable()
	{
        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
	}

	private void Update()
	{
		// A query is sent only when none is pending, no product data has arrived and
		// InternetReachabilityVerifier reports NetVerified. After a failed query both flags are
		// false again, so it retries on the next verified frame.
		var needsStoreProductsData = (!_isGettingStoreData && !AreAndroidProductsDataAvailable);
		needsStoreProductsData = needsStoreProductsData && (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);

		if (needsStoreProductsData)
		{
			QueryInventory();
		}
	}

	private void OnDisable()
	{
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
        GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
	}

	public void QueryInventory()
	{
		// Once data is loaded, the store UI is refreshed from it instead of querying again.
		if (AreAndroidProductsDataAvailable)
		{
            Debug.Log("Already got Android products - return");
			UIController.Instance.StoreUIInstance.RefreshStoreState();
			return;
		}

        _isGettingStoreData = true;

        Debug.Log("Querying Android products now...");
		// The SKU list is every AndroidSKUs member name, so those names must match the store
		// product ids exactly; SetPurchasedTrack parses them back the same way.
		GoogleIAB.queryInventory(Enum.GetNames(typeof(DirtTrackinConstants.AndroidSKUs)));
	}

    public void PurchaseProduct(DirtTrackinConstants.AndroidSKUs productSKU)
	{
		// The enum name is the product id sent to the store; the result arrives through
		// purchaseSucceededEvent or purchaseFailedEvent.
		GoogleIAB.purchaseProduct(productSKU.ToString());
	}

    public bool HasPurchasedSKU(DirtTrackinConstants.AndroidSKUs androidSKU)
    {
        switch (androidSKU)
        {
            case DirtTrackinConstants.AndroidSKUs.thecliptrack:
                return HasPurchasedTheClip;
            case DirtTrackinConstants.AndroidSKUs.slidejobcity:
                return HasPurchasedSlideJobCity;
            case DirtTrackinConstants.AndroidSKUs.sniperspeedway:
                return HasPurchasedSniperSpeedway;
            case DirtTrackinConstants.AndroidSKUs.cushionpushinraceway:
                return HasPurchasedCushionPushinRaceway;
            case DirtTrackinConstants.AndroidSKUs.clip_sniper_slide_cushin_pack:
                // The pack counts as owned only when all four tracks are, whether they were bought
                // one by one or as the pack.
                return (HasPurchasedTheClip && HasPurchasedSlideJobCity && HasPurchasedSniperSpeedway && HasPurchasedCushionPushinRaceway);
            default:
                Debug.LogError(string.Format("Don't know how to handle purchased SKU - {0}", androidSKU));
                return false;
        }
    }

	private void BillingSupportedEvent()
	{
        _isBillingSupported = true;
        Debug.Log(string.Format("BillingSupportedEvent - {0}", _isBillingSupported));
	}

	private void BillingNotSupportedEvent(string error)
	{
        _isBillingSupported = false;
        Debug.LogWarning(string.Format("BillingSupportedEvent - {0} - Error: {1}", _isBillingSupported, error));
	}

	private void QueryInventorySucceededEvent(List<GooglePurchase> completedPurchases, List<GoogleSkuInfo> productsOnSale)
	{
		_isGettingStoreData = false;
		// Marking the data available stops Update from querying again for the rest of this
		// instance's life.
		AreAndroidProductsDataAvailable = true;
		UIController.Instance.StoreUIInstance.RefreshStoreState();

        Debug.Log(string.Format("QueryInventorySucceededEvent. total completedPurchases: {0}, total productsOnSale: {1}", 
		          completedPurchases.Count, productsOnSale.Count));
        // Each completed purchase the store reports sets its track flags, so flags missing from
        // PlayerPrefs are set again from the store's records.
        PurchasesCompleted = completedPurchases;
        AvailableProducts = productsOnSale;
        foreach (var purchase in completedPurchases)
		{
            Debug.Log(string.Format("Purchases. productId: {0}. packageName: {1}. purchaseState: {2}. originalJson {3}", purchase.productId, purchase.packageName, purchase.purchaseState, purchase.originalJson));

            SetPurchasedTrack(purchase.productId);
        }

        Debug.Log("Track HasPurchasedTheClip: " + HasPurchasedTheClip);
        Debug.Log("Track HasPurchasedSniperSpeedway: " + HasPurchasedSniperSpeedway);
        Debug.Log("Track HasPurchasedCushionPushinRaceway: " + HasPurchasedCushionPushinRaceway);
        Debug.Log("Track HasPurchasedSlideJobCity: " + HasPurchasedSlideJobCity);

        foreach (var sku in productsOnSale)
		{
            Debug.Log(string.Format("Products. Title: {0}. Price: {1}. Currency: {2}. Description {3}. Product Id: {4}", 
			          sku.title, sku.price, sku.priceCurrencyCode, sku.description, sku.productId));
		}
	}

	private void QueryInventoryFailedEvent(string error)
	{
		_isGettingStoreData = false;
		AreAndroidProductsDataAvailable = false;
        Debug.Log("queryInventoryFailedEvent: " + error);
		// A failed query disables the store button and returns to the main menu; Update may query
		// again on a later frame while the network is verified.
		UIController.Instance.MainMenuUIInstance.StoreButton.enabled = false;
		UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
	}

	private void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	}

	private void PurchaseSucceededEvent(GooglePurchase completedPurchase)
	{
		Debug.Log("purchaseSucceededEvent: " + completedPurchase);

        // A new purchase sets its flags first, so the store UI refresh afterwards shows it.
        SetPurchasedTrack(completedPurchase.productId);

        UIController.Instance.StoreUIInstance.RefreshStoreState();
	}

	private void PurchaseFailedEvent(string error, int response)
	{
        Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
	}

	private void SetPurchasedTrack(string productId)
	{
		DirtTrackinConstants.AndroidSKUs purchasedSKU;

		try
		{
			// Enum.Parse throws for an id that is not an AndroidSKUs name; such an id is logged
			// and ignored.
			purchasedSKU = (DirtTrackinConstants.AndroidSKUs) Enum.Parse(typeof(DirtTrackinConstants.AndroidSKUs), productId);
		}
		catch (Exception e)
		{
            Debug.LogError(string.Format("Error parsing product id: {0}. Exception {1}", productId, e));
			return;
		}
		
		switch (purchasedSKU)
		{
            case DirtTrackinConstants.AndroidSKUs.thecliptrack:
				HasPurchasedTheClip = true;
				break;
            case DirtTrackinConstants.AndroidSKUs.slidejobcity:
				HasPurchasedSlideJobCity = true;
				break;
            case DirtTrackinConstants.AndroidSKUs.sniperspeedway:
				HasPurchasedSniperSpeedway = true;
				break;
            case DirtTrackinConstants.AndroidSKUs.cushionpushinraceway:
				HasPurchasedCushionPushinRaceway = true;
				break;
            // The pack sets all four track flags, and each base setter saves its flag to
            // PlayerPrefs.
            case DirtTrackinConstants.AndroidSKUs.clip_sniper_slide_cushin_pack:
				HasPurchasedTheClip = true;
				HasPurchasedSlideJobCity = true;
				HasPurchasedSniperSpeedway = true;
				HasPurchasedCushionPushinRaceway = true;
				break;
			default:
                Debug.LogError(string.Format("Don't know how to handle purchased SKU - {0}", purchasedSKU));
				break;
		}
	}
}
