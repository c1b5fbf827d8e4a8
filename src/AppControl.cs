using System;
using UnityEngine;

/// <summary>
/// Saved game state (coins, cookies, owned toys, their health and repair end) in PlayerPrefs.
/// A `save` argument flushes PlayerPrefs to disk at once; otherwise Unity writes them on quit.
/// </summary>
public static class AppControl {

	public static bool firstSession { get; private set; }

	static AppControl () {
		firstSession = !PlayerPrefs.HasKey ("launched");
		PlayerPrefs.SetInt ("launched", 1);
		PlayerPrefs.Save ();
	}

	public static int GetCoins () {
		return PlayerPrefs.GetInt ("coins");
	}

	public static void AddCoins (int amount) {
		PlayerPrefs.SetInt ("coins", GetCoins () + amount);
	}

	public static void TakeCoins (int amount) {
		PlayerPrefs.SetInt ("coins", GetCoins () - amount);
	}

	public static int GetCookies () {
		return PlayerPrefs.GetInt ("cookies");
	}

	public static void AddCookies (int amount) {
		PlayerPrefs.SetInt ("cookies", GetCookies () + amount);
	}

	public static void TakeCookies (int amount) {
		PlayerPrefs.SetInt ("cookies", GetCookies () - amount);
	}

	public static bool IsUnlimitedCookies () {
		return PlayerPrefs.GetInt ("unlimitedCookies") == 1;
	}

	public static void EnableUnlimitedCookies () {
		PlayerPrefs.SetInt ("unlimitedCookies", 1);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Marks the player as a payer after any completed store purchase.
	/// </summary>
	public static void BuyAnything () {
		PlayerPrefs.SetInt ("buyedAnything", 1);
		PlayerPrefs.Save ();
	}

	public static void BuyCharacter (string name, int health) {
		PlayerPrefs.SetInt (name + "Buyed", 1);
		SetCharacterHealth (name, health, true);
	}

	public static bool CharacterIsBuyed (string name) {
		return PlayerPrefs.GetInt (name + "Buyed") == 1;
	}

	public static int GetCharacterHealth (string name) {
		return PlayerPrefs.GetInt (name + "Health");
	}

	public static void SetCharacterHealth (string name, int health, bool save) {
		PlayerPrefs.SetInt (name + "Health", health);
		if (save) {
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// The repair ends this many seconds from now; the end is kept as UTC ticks so it runs on while the app is closed.
	/// </summary>
	public static void SetExpirationTime (string name, float seconds, bool save) {
		PlayerPrefs.SetString (name + "RepairEnd", DateTime.UtcNow.AddSeconds (seconds).Ticks.ToString ());
		if (save) {
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Seconds left until the saved repair end; 0 or less when done or never started.
	/// </summary>
	public static float CharacterRepairRemainingTime (string name) {
		string ticks = PlayerPrefs.GetString (name + "RepairEnd", "");
		if (ticks.Length == 0) {
			return 0;
		}
		return (float)(new DateTime (long.Parse (ticks), DateTimeKind.Utc) - DateTime.UtcNow).TotalSeconds;
	}

	public static void CharacterFastRepair (string name, int maxHealth) {
		SetExpirationTime (name, 0, false);
		SetCharacterHealth (name, maxHealth, true);
	}

	/// <summary>
	/// The first number in a chunk's name: "Chunk 12(Clone)" gives 12, a name without one -1.
	/// </summary>
	public static int GetIdFromName (string name) {
		int start = 0;
		while (start < name.Length && !char.IsDigit (name [start])) {
			start++;
		}
		int end = start;
		while (end < name.Length && char.IsDigit (name [end])) {
			end++;
		}
		return end > start ? int.Parse (name.Substring (start, end - start)) : -1;
	}

	/// <summary>
	/// A point on a bow from start to target (quadratic Bezier bent sideways by a quarter of the distance), t in 0..1.
	/// </summary>
	public static Vector2 GetNeededPosition (Vector2 start, Vector2 target, float t) {
		Vector2 d = target - start;
		Vector2 control = (start + target) * 0.5f + new Vector2 (-d.y, d.x) * 0.25f;
		float u = 1 - t;
		return start * (u * u) + control * (2 * u * t) + target * (t * t);
	}
}
