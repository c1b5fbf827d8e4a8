using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded ads: AdsBackground covers the screen while the ad plays; an ad watched to the end gives cookies.
/// </summary>
public static class ShowAds {

	const int REWARD_COOKIES = 5;

	public static bool IsAvailable () {
		return Advertisement.IsReady ();
	}

	/// <summary>
	/// rewardedVideo picks the unskippable "rewardedVideo" zone; otherwise the default zone plays.
	/// </summary>
	public static void ShowForCookies (bool rewardedVideo) {
		if (!IsAvailable ()) {
			PleaseWait.instance.StartCoroutine (PleaseWait.instance.Show ());
			return;
		}
		AdsBackground.instance.Show ();
		Advertisement.Show (rewardedVideo ? "rewardedVideo" : null, new ShowOptions { resultCallback = OnAdResult });
	}

	static void OnAdResult (ShowResult result) {
		AdsBackground.instance.End ();
		if (result == ShowResult.Finished) {
			AppControl.AddCookies (REWARD_COOKIES);
			MenuManager.instance.AddCookies (REWARD_COOKIES, 1.5f, 0.1f);
		}
	}
}
