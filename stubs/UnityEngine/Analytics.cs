// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are kept, not sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics {

	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics {
		// Host: every event sent, in order.
		public static List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>> ();
		public static AnalyticsResult CustomEvent (string customEventName) { return CustomEvent (customEventName, null); }
		public static AnalyticsResult CustomEvent (string customEventName, IDictionary<string, object> eventData) {
			events.Add (new KeyValuePair<string, IDictionary<string, object>> (customEventName, eventData));
			return AnalyticsResult.Ok;
		}
	}
}
