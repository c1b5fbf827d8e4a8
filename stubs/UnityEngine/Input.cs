// Stand-in for the Unity engine (UnityEngine): Input, fed one frame at a time by the host.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27, Space = 32, E = 101, Q = 113, R = 114, W = 119 }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		static Touch[] now = new Touch[0];
		static bool held, wasHeld;
		static HashSet<KeyCode> keys = new HashSet<KeyCode> (), lastKeys = new HashSet<KeyCode> ();

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return (Touch[])now.Clone (); } }
		/// <summary>
		/// Only button 0 can read as held, so buttons 1 and 2 always give false, unlike Unity,
		/// which reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton (int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown (int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && !held && wasHeld; }
		public static bool GetKeyDown (KeyCode key) { return keys.Contains (key) && !lastKeys.Contains (key); }

		// Host side: what is held during the next frame (cleared after it).
		public static void SetTouches (params Touch[] touches) { now = touches; }
		public static void SetMouse (Vector3 position, bool held) { mousePosition = position; Input.held = held; }
		public static void SetKeyDown (KeyCode key) { keys.Add (key); }

		internal static void EndFrame () {
			now = new Touch[0];
			wasHeld = held;
			held = false;
			lastKeys = keys;
			keys = new HashSet<KeyCode> ();
		}

		internal static void Reset () {
			EndFrame ();
			EndFrame ();
			mousePosition = default (Vector3);
		}
	}
}
