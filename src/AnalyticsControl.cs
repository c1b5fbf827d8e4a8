/*
 * Forwards game events to Unity Analytics and echoes each to DLog as one line, the event name
 * followed by key=value pairs. The public methods differ only in the name and values they hand to
 * Send.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Each method sends one named event with its values and logs it with the "analytics" type.
/// </summary>
public static class AnalyticsControl {

	static void Send (string eventName, Dictionary<string, object> data) {
		// The result of CustomEvent is not checked, so the log line is written whether or not the
		// event was accepted.
		Analytics.CustomEvent (eventName, data);
		string message = eventName;
		foreach (KeyValuePair<string, object> pair in data) {
			// A null value adds the key with nothing after the equals sign. GameOver (2, 40, 1)
			// puts difficulty=2, coins=40 and players=1 after the name.
			message += " " + pair.Key + "=" + pair.Value;
		}
		DLog.Log (message, "analytics");
	}

	public static void BookshelfScroll () {
		// Events without values send an empty dictionary, and their log line is just the name.
		Send ("BookshelfScroll", new Dictionary<string, object> ());
	}

	public static void CharacterBuyCoin (int character, int price) {
		// The coin purchase sends the price with the character index; CharacterBuyGold sends the
		// index alone.
		Send ("CharacterBuyCoin", new Dictionary<string, object> { { "character", character }, { "price", price } });
	}

	public static void CharacterBuyGold (int character) {
		Send ("CharacterBuyGold", new Dictionary<string, object> { { "character", character } });
	}

	public static void ChunkPassed (int chunkId, bool survived) {
		Send ("ChunkPassed", new Dictionary<string, object> { { "chunk", chunkId }, { "survived", survived } });
	}

	public static void CookieShopBuyCookiesRequest (int amount) {
		Send ("CookieShopBuyCookiesRequest", new Dictionary<string, object> { { "amount", amount } });
	}

	public static void CookieShopBuyCookiesSuccess (int amount) {
		Send ("CookieShopBuyCookiesSuccess", new Dictionary<string, object> { { "amount", amount } });
	}

	public static void CookieShopEnter () {
		Send ("CookieShopEnter", new Dictionary<string, object> ());
	}

	public static void FallDie () {
		Send ("FallDie", new Dictionary<string, object> ());
	}

	public static void GameOver (int difficulty, int coins, int players) {
		Send ("GameOver", new Dictionary<string, object> { { "difficulty", difficulty }, { "coins", coins }, { "players", players } });
	}

	public static void InAppBuy (bool success) {
		Send ("InAppBuy", new Dictionary<string, object> { { "success", success } });
	}

	public static void Quality (int fps, int qualityLevel) {
		Send ("Quality", new Dictionary<string, object> { { "fps", fps }, { "qualityLevel", qualityLevel } });
	}

	public static void WorkshopEnter () {
		Send ("WorkshopEnter", new Dictionary<string, object> ());
	}

	public static void WorkshopPopUp () {
		Send ("WorkshopPopUp", new Dictionary<string, object> ());
	}

	public static void WorkshopSkip () {
		Send ("WorkshopSkip", new Dictionary<string, object> ());
	}
}
