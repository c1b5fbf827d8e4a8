// Stand-in for the Unity engine (UnityEngine): Application (level loading through Engine, quit).
namespace UnityEngine {
	public static class Application {
		public static int targetFrameRate = -1;

		public static void LoadLevel (int index) { Engine.QueueLoad (index, null); }

		public static AsyncOperation LoadLevelAsync (int index) {
			var op = new AsyncOperation ();
			Engine.QueueLoad (index, op);
			return op;
		}

		public static void Quit () {
			Engine.quitRequested = true;
			Debug.Log ("Application.Quit");
		}
	}
}
