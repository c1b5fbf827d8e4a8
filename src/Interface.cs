using UnityEngine;

/// <summary>
/// The in-game HUD: a health bar per player slot and the tutorial background.
/// </summary>
public class Interface : MonoBehaviour {

	public static Interface instance;
	public HealthBarInterface[] healthBars = new HealthBarInterface[4];
	public GameObject tutorialBackground;

	void Awake () {
		instance = this;
		foreach (HealthBarInterface bar in healthBars)
			bar.gameObject.SetActive (false);
	}

	public void RegisterPlayer (CharacterScript character, int slot) {
		healthBars [slot].gameObject.SetActive (true);
		healthBars [slot].RegisterPlayer (character);
	}

	public void RemovePlayer (int slot) {
		healthBars [slot].RemovePlayer ();
		healthBars [slot].gameObject.SetActive (false);
	}

	public void TutorialBackground (bool active) {
		tutorialBackground.SetActive (active);
	}
}
