// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad network whose ad plays for adLength seconds
// of real time and reports how it ended; the next ad is ready loadTime seconds after that.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		// Host: whether the network has ads at all, how the next ads end, and how long they take.
		public static bool ready = true;
		public static ShowResult result = ShowResult.Finished;
		public static float adLength = 5, loadTime = 20;
		static AdPlayer player;

		public static bool IsReady () { return ready && player == null; }
		public static bool IsReady (string placementId) { return IsReady (); }
		public static void Show () { Show (null, null); }
		public static void Show (string placementId) { Show (placementId, null); }
		public static void Show (string placementId, ShowOptions options) {
			string name = placementId ?? "default";
			if (!IsReady ()) {
				Console.WriteLine ("[Ad] " + name + ": " + ShowResult.Failed);
				if (options != null && options.resultCallback != null) options.resultCallback (ShowResult.Failed);
				return;
			}
			Console.WriteLine ("[Ad] " + name + ": playing");
			player = new GameObject ("Ad").AddComponent<AdPlayer> ();
			player.placement = name;
			player.options = options;
			player.end = Time.unscaledTime + adLength;
		}

		class AdPlayer : MonoBehaviour {
			public string placement;
			public ShowOptions options;
			public float end;
			bool finished;

			void Update () {
				if (!finished && Time.unscaledTime >= end) {
					finished = true;
					end += loadTime;
					Console.WriteLine ("[Ad] " + placement + ": " + result);
					if (options != null && options.resultCallback != null) options.resultCallback (result);
				} else if (finished && Time.unscaledTime >= end) {
					Destroy (gameObject);
				}
			}
		}
	}
}
