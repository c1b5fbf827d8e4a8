// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad network that always has an ad and reports how it ended.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		// Host: whether an ad is ready, and how the next ads end.
		public static bool ready = true;
		public static ShowResult result = ShowResult.Finished;
		public static bool IsReady () { return ready; }
		public static bool IsReady (string placementId) { return ready; }
		public static void Show () { Show (null, null); }
		public static void Show (string placementId) { Show (placementId, null); }
		public static void Show (string placementId, ShowOptions options) {
			ShowResult r = ready ? result : ShowResult.Failed;
			Console.WriteLine ("[Ad] " + (placementId ?? "default") + ": " + r);
			if (options != null && options.resultCallback != null) options.resultCallback (r);
		}
	}
}
