// Stand-in for the Unity engine (UnityEngine): Time, advanced only by Engine.Frame.
namespace UnityEngine {
	public static class Time {
		internal static double t, ft, ut;
		internal static float delta;
		internal static bool inFixed;

		public static float time { get { return (float)(inFixed ? ft : t); } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
		public static float fixedTime { get { return (float)ft; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get { return (float)ut; } }
		public static float smoothDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance (float dt) {
			frameCount++;
			unscaledDeltaTime = dt;
			ut += dt;
			// deltaTime has no cap here, whereas Unity clamps it to Time.maximumDeltaTime.
			delta = dt * timeScale;
			t += delta;
			smoothDeltaTime = frameCount == 1 ? delta : smoothDeltaTime + (delta - smoothDeltaTime) * 0.2f;
		}

		internal static void Reset () {
			t = ft = ut = 0;
			delta = unscaledDeltaTime = smoothDeltaTime = 0;
			inFixed = false;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
