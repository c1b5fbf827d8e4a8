// Stand-in for the Android native billing plugin (Google Play in-app purchases): a store that sets up,
// lists the added products and takes no payment unless a test marks a product paid. Answers come a frame later.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T _instance;
	public static T Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject (typeof (T).Name);
				_instance = go.AddComponent<T> ();
				DontDestroyOnLoad (go);
			}
			return _instance;
		}
	}
}

public class GooglePurchaseTemplate {
	public string SKU;
}

public class GoogleProductTemplate {
	public string SKU, LocalizedPrice;
}

public class BillingResult {
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;
	public BillingResult (int response, string message, GooglePurchaseTemplate purchase = null) {
		this.response = response; this.message = message; this.purchase = purchase;
	}
	public bool isSuccess { get { return response == 0; } }
}

public class AndroidInventory {
	public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate> ();
	public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate> ();
	public bool IsProductPurchased (string SKU) { return Purchases.Exists (p => p.SKU == SKU); }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {
	public static event Action<BillingResult> ActionProductPurchased, ActionProductConsumed, ActionBillingSetupFinished, ActionRetrieveProducsFinished;
	HashSet<string> paid = new HashSet<string> ();
	List<string> skus = new List<string> ();
	public AndroidInventory Inventory = new AndroidInventory ();

	// Host: the test's own payment for a product; it is then owned until consumed, and its purchases succeed.
	public static void MarkPaid (string SKU) {
		Instance.paid.Add (SKU);
		if (!Instance.Inventory.IsProductPurchased (SKU)) Instance.Inventory.Purchases.Add (new GooglePurchaseTemplate { SKU = SKU });
	}

	public void AddProduct (string SKU) { if (!skus.Contains (SKU)) skus.Add (SKU); }

	/// <summary>
	/// Setup always succeeds in this stub without reaching Google Play, where it can fail.
	/// </summary>
	public void LoadStore () { Answer (() => ActionBillingSetupFinished, new BillingResult (0, "Setup successful.")); }

	public void RetrieveProducDetails () {
		Inventory.Products.Clear ();
		// Every product gets the fixed price $0.99 in this stub, whereas Google Play returns each
		// product's own price in the user's currency.
		foreach (string s in skus) Inventory.Products.Add (new GoogleProductTemplate { SKU = s, LocalizedPrice = "$0.99" });
		Answer (() => ActionRetrieveProducsFinished, new BillingResult (0, "Inventory refresh done."));
	}

	public void Purchase (string SKU) {
		GooglePurchaseTemplate p = Inventory.Purchases.Find (x => x.SKU == SKU);
		if (!paid.Contains (SKU)) { Answer (() => ActionProductPurchased, new BillingResult (1, "User canceled: no payment made.")); return; }
		if (p == null) Inventory.Purchases.Add (p = new GooglePurchaseTemplate { SKU = SKU });
		Answer (() => ActionProductPurchased, new BillingResult (0, "Purchase successful.", p));
	}

	public void Consume (string SKU) {
		GooglePurchaseTemplate p = Inventory.Purchases.Find (x => x.SKU == SKU);
		if (p == null) { Answer (() => ActionProductConsumed, new BillingResult (8, "Item not owned.")); return; }
		Inventory.Purchases.Remove (p);
		Answer (() => ActionProductConsumed, new BillingResult (0, "Consume successful.", p));
	}

	void Answer (Func<Action<BillingResult>> action, BillingResult result) { StartCoroutine (AnswerLater (action, result)); }

	IEnumerator AnswerLater (Func<Action<BillingResult>> action, BillingResult result) {
		yield return null;
		Action<BillingResult> a = action ();
		if (a != null) a (result);
	}
}

public class AndroidMessage {
	public string title, message;
	public static AndroidMessage Create (string title, string message) {
		// Only writes the message to the console, whereas the Android plugin shows a native
		// dialog.
		Console.WriteLine ("[AndroidMessage] " + title + ": " + message);
		return new AndroidMessage { title = title, message = message };
	}
}
