using UnityEngine;

// Scene 0: the loading screen, which loads the menu (or the game when the menu asks for it).
public static class LoadingScene {

	public static void Create () {
		Build.Obj ("LoadingScreen").AddComponent<LoadingScreenManager> ();
	}
}
