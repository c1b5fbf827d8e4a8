// Stand-in for the Unity engine (UnityEngine): Screen, QualitySettings, PlayerPrefs (in memory), Debug, Resources and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct Resolution {
		public int width, height, refreshRate;
		public override string ToString () { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		static Resolution display = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static float dpi { get; private set; } = 96;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution { get { return display; } }
		public static void SetResolution (int width, int height, bool fullscreen) {
			// The new size takes effect at once here, whereas Unity applies a resolution change
			// after the current frame, so until then Screen.width and Screen.height still read the
			// old size.
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
		// Host: the device's screen (also the current resolution).
		public static void Setup (int width, int height, float dpi) {
			display.width = width; display.height = height;
			Screen.width = width; Screen.height = height; Screen.dpi = dpi;
		}
	}

	public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

	public static class QualitySettings {
		static int level = 5;
		public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Gamma;
		public static int GetQualityLevel () { return level; }
		public static void SetQualityLevel (int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp (index, 0, 5); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> prefs = new Dictionary<string, object> ();
		static T Get<T> (string key, T d) { object o; return prefs.TryGetValue (key, out o) && o is T ? (T)o : d; }
		public static int GetInt (string key, int defaultValue = 0) { return Get (key, defaultValue); }
		public static float GetFloat (string key, float defaultValue = 0) { return Get (key, defaultValue); }
		public static string GetString (string key, string defaultValue = "") { return Get (key, defaultValue); }
		public static void SetInt (string key, int value) { prefs[key] = value; }
		public static void SetFloat (string key, float value) { prefs[key] = value; }
		public static void SetString (string key, string value) { prefs[key] = value; }
		public static bool HasKey (string key) { return prefs.ContainsKey (key); }
		public static void DeleteAll () { prefs.Clear (); }
		public static void Save () { }
	}

	public static class Debug {
		static void Write (string level, object message, Object context) {
			Console.WriteLine ("[" + level + "] " + (message == null ? "Null" : message.ToString ()) + (context != null ? " (" + context.name + ")" : ""));
		}
		public static void Log (object message, Object context = null) { Write ("Log", message, context); }
		public static void LogWarning (object message, Object context = null) { Write ("Warning", message, context); }
		public static void LogError (object message, Object context = null) { Write ("Error", message, context); }
	}

	public static class Resources {
		/// <summary>
		/// The operation is already done when it is returned and nothing is unloaded, whereas in
		/// Unity it runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets () { return new AsyncOperation { isDone = true, progress = 1 }; }
	}

	public abstract class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute (string header) { this.header = header; } }
	public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute (float min, float max) { this.min = min; this.max = max; } }
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute (string tooltip) { this.tooltip = tooltip; } }
	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	public class HelpURLAttribute : Attribute { public readonly string URL; public HelpURLAttribute (string url) { URL = url; } }
	public class AddComponentMenu : Attribute { public AddComponentMenu (string menuName, int order = 0) { } }
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent (Type t0, Type t1 = null, Type t2 = null) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
	}
}
