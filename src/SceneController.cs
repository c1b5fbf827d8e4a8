using UnityEngine;
using System.Collections.Generic;

public class SceneController : MonoBehaviour {

	public static SceneController instance;
	public static event System.EventHandler onRestartGame = delegate { };
	public static event System.EventHandler onGoToGameOver = delegate { };
	public GameObject root;
	System.EventHandler onStartButton;

	void Awake () {
		instance = this;
		// A run starts at the character select's start button, and its music with it.
		CharacterSelectMenu.onStartButton += onStartButton = (sender, e) => {
			if (MusicHandler.instance != null) MusicHandler.instance.PlayRandomMusicTheme ();
		};
	}

	void OnDestroy () {
		CharacterSelectMenu.onStartButton -= onStartButton;
	}

	public void GoToGame () {
		root.SetActive (true);
		Op.instance.ResetCoins ();
		MapGenerator.instance.Restart ();
		onRestartGame (this, System.EventArgs.Empty);
	}

	public void GoToGameOver (List<CharacterScript> characters) {
		onGoToGameOver (this, System.EventArgs.Empty);
		int coins = Op.instance.currentCoins;
		Op.isFirstSession = false;
		if (MenuManager.instance != null) {
			root.SetActive (false);
			SelectManager.instance.DeSetEnabledToys ();
			MenuManager.instance.ChangePanel (CalendarManager.instance.shelfScreenObject);
			// The bar shows the saved coins and counts the run's coins up as the circle opens.
			MenuManager.instance.AddCoins (coins, 1f, 0.05f, 1f);
		}
		AppControl.AddCoins (coins);
		if (MenuManager.instance == null)
			GoToGame ();
	}
}
