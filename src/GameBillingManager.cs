/*
 * Wraps an Android in-app purchase plugin so the game can sell cookie packs, toys and an
 * unlimited-cookies item. init registers every SKU, subscribes the static event handlers and
 * starts the store connection, once per run. A purchase then flows from purchase to the plugin's
 * purchased event. There, cookie packs are consumed, and their cookies are credited only when the
 * consume event reports success. Toys and unlimited cookies are granted at once. After billing
 * connects, product details are fetched and previously owned items are restored or consumed, and
 * only then does isInited become true.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class GameBillingManager : MonoBehaviour {

	public const string COOKIE_SMALL = "cookiepack_small";
	public const string COOKIE_MEDIUM = "cookiepack_medium";
	public const string COOKIE_LARGE = "cookiepack_large";
	public const string TEDDY = "toy_teddybear";
	public const string JACK = "toy_jackfrost";
	public const string PINEY = "toy_christmastree";
	public const string ROBOT = "toy_robojr";
	public const string COOKIE_ULTIMATE = "cookiepack_unlimited";

	/// <summary>
	/// Cookies credited when the matching pack's consume succeeds: small gives 15, medium 40 and
	/// large 120.
	/// </summary>
	public const int COOKIEPACKAMOUNT_SMALL = 15;
	public const int COOKIEPACKAMOUNT_MEDIUM = 40;
	public const int COOKIEPACKAMOUNT_LARGE = 120;

	// Google Play Control

	private static bool ListenersAdded;

	// PUBLIC

	private static bool _isInited = false;

	public static void PurchaseItem(string ID) {

		purchase (ID);
	}

	public void Awake()
	{
		// Every instance calls init, but the static ListenersAdded guard means only the first call
		// does any work.
		init ();
	}

	public static void init() {
		
		// Without this guard a second call would add the products again and subscribe each handler
		// twice, so one purchase event would grant its reward twice.
		if (ListenersAdded) {
			return;
		}

		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(COOKIE_SMALL);
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(COOKIE_MEDIUM);
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(COOKIE_LARGE);
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(TEDDY);
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(JACK);
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(PINEY);
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(ROBOT);
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.AddProduct(COOKIE_ULTIMATE);

		// These are static events, so the handlers stay subscribed across scenes and are never
		// removed here.
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

		// LoadStore starts the billing connection and reports back through
		// ActionBillingSetupFinished, so the subscriptions above must come first.
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.LoadStore();

		ListenersAdded = true;
	}


	public static void purchase(string SKU) {
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.Purchase(SKU);
	}

	public static void consume(string SKU) {
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.Consume(SKU);
	}

	//--------------------------------------
	// Get / Set 
	//--------------------------------------


	public static bool isInited {
		get {
			// Becomes true only after billing setup and product retrieval both succeed; if either
			// fails it stays false for the rest of the run.
			return _isInited;
		}
	}

	//--------------------------------------
	//  EVENT HANDLERS
	//--------------------------------------

	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) { 
		// Cookie packs are not credited here; they are consumed, and cookies are added in
		// OnProcessingConsumeProduct once the store confirms. Toys and unlimited cookies are never
		// consumed, so they stay owned and UpdateStoreData can restore them later.
		AppControl.BuyAnything ();

		switch (purchase.SKU) {
		case COOKIE_SMALL:
			consume (COOKIE_SMALL);
			break;
		case COOKIE_MEDIUM:			
			consume (COOKIE_MEDIUM);
			break;
		case COOKIE_LARGE:
			consume (COOKIE_LARGE);
			break;
		case TEDDY:
			ToyManager.instance.EnableRealMoneyToy (GameBillingManager.TEDDY);
			break;
		case ROBOT:
			ToyManager.instance.EnableRealMoneyToy (GameBillingManager.ROBOT);
			break;
		case JACK:
			ToyManager.instance.EnableRealMoneyToy (GameBillingManager.JACK);
			break;
		case PINEY:
			ToyManager.instance.EnableRealMoneyToy (GameBillingManager.PINEY);
			break;
		case GameBillingManager.COOKIE_ULTIMATE:
			AppControl.EnableUnlimitedCookies ();
			// Analytics records 9999 as the cookie amount for the unlimited pack.
			AnalyticsControl.CookieShopBuyCookiesSuccess (9999);
			break;

		}		
	}

	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) { 
		AppControl.BuyAnything ();

		// Stays 0 for any SKU other than the three cookie packs, so the menu call below then
		// receives zero.
		int cookiesToAdd = 0;

		switch (purchase.SKU) {
		case COOKIE_SMALL:
			cookiesToAdd = COOKIEPACKAMOUNT_SMALL;
			AppControl.AddCookies (COOKIEPACKAMOUNT_SMALL); 			
			AnalyticsControl.CookieShopBuyCookiesSuccess (COOKIEPACKAMOUNT_SMALL);
			break;
		case COOKIE_MEDIUM:
			cookiesToAdd = COOKIEPACKAMOUNT_MEDIUM;
			AppControl.AddCookies (COOKIEPACKAMOUNT_MEDIUM); 
			AnalyticsControl.CookieShopBuyCookiesSuccess (COOKIEPACKAMOUNT_MEDIUM);
			break;
		case COOKIE_LARGE:
			cookiesToAdd = COOKIEPACKAMOUNT_LARGE;
			AppControl.AddCookies (COOKIEPACKAMOUNT_LARGE); 
			AnalyticsControl.CookieShopBuyCookiesSuccess (COOKIEPACKAMOUNT_LARGE);
			break;
		}

		MenuManager.instance.AddCookies (cookiesToAdd, 1.5f, 0.1f, 0.0f);
	}

	// Store listeners

	private static void OnProductPurchased(BillingResult result) {
		if(result.isSuccess) {
			OnProcessingPurchasedProduct (result.purchase);
			AnalyticsControl.InAppBuy (true);
		} else {
			// This same dialog is shown for every failure, whatever the response code.
			AndroidMessage.Create("Product Purchase Failed", "Please check your internet connection");	
			AnalyticsControl.InAppBuy (false);
		}
		Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);
	}

	private static void OnProductConsumed(BillingResult result) {
		if (result.isSuccess) {
			OnProcessingConsumeProduct (result.purchase);
			AnalyticsControl.InAppBuy (true);
		} else {
			AndroidMessage.Create("Product Cousume Failed", "Please check your internet connection");	
			AnalyticsControl.InAppBuy (false);
		}

		Debug.Log("Cousume Responce: " + result.response.ToString() + " " + result.message);
	}

	private static void OnBillingConnected(BillingResult result ) {
		// The handler unsubscribes itself first, so a later setup event cannot start a second
		// product retrieval.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		if(result.isSuccess) {	
			//Store connection is Successful. Next we loading product and customer purchasing details
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
			// The result arrives through ActionRetrieveProducsFinished, which is subscribed on the
			// line above.
			SA_Singleton<AndroidInAppPurchaseManager>.Instance.RetrieveProducDetails();
		}
		Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
	}
		
	private static void OnRetrieveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
		if(result.isSuccess) {
			// UpdateStoreData reads the inventory that this retrieval has just filled.
			UpdateStoreData();	
			_isInited = true;
		}

	}
	
	/// <summary>
	/// Restores entitlements from the store inventory. A cookie pack that is still owned, for
	/// example one whose consume never finished, is consumed now, and its cookies are credited
	/// through OnProductConsumed. Toys and unlimited cookies are re-enabled from ownership on every
	/// successful connection.
	/// </summary>
	private static void UpdateStoreData() {

		if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased (COOKIE_SMALL)) {
			consume (COOKIE_SMALL);
		} 

		if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased (COOKIE_MEDIUM)) {
			consume (COOKIE_MEDIUM);
		} 

		if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased (COOKIE_LARGE)) {
			consume (COOKIE_LARGE);
		} 

		// An exception from one of these checks is logged as a warning, and the checks after it
		// are skipped. The cookie consumes above sit outside the try.
		try
		{
			if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased(GameBillingManager.PINEY))
			{ ToyManager.instance.EnableRealMoneyToy(GameBillingManager.PINEY); }
			if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased(GameBillingManager.TEDDY))
			{ ToyManager.instance.EnableRealMoneyToy(GameBillingManager.TEDDY); }
			if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased(GameBillingManager.JACK))
			{ ToyManager.instance.EnableRealMoneyToy(GameBillingManager.JACK); }
			if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased(GameBillingManager.ROBOT))
			{ ToyManager.instance.EnableRealMoneyToy(GameBillingManager.ROBOT); }
			if (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased(GameBillingManager.COOKIE_ULTIMATE)) {				
				AppControl.EnableUnlimitedCookies ();
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning(e.ToString());
		}
	}

	/// <summary>
	/// Searches a copy of the product list and returns the LocalizedPrice of the first product
	/// whose SKU equals title. It returns an empty string when nothing matches, for example before
	/// product details have loaded.
	/// </summary>
	public static string GetLocalizedPriceWithSymbol(string title) {
		List<GoogleProductTemplate> inventoryList = new List<GoogleProductTemplate> (SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.Products);

		foreach (GoogleProductTemplate ID in inventoryList) {
			if (ID.SKU == title) {
				return ID.LocalizedPrice;
			}
		}
		return string.Empty;
	}
		
}
