using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds every character of the game scene; they are set up here and stay off until selected.
/// </summary>
public class CharacterContainer : MonoBehaviour {

	public static CharacterContainer instance;
	public List<CharacterScript> allCharacter { get; private set; }

	void Awake () {
		instance = this;
		allCharacter = new List<CharacterScript> (GetComponentsInChildren<CharacterScript> (true));
		foreach (CharacterScript character in allCharacter) {
			character.Init ();
			character.gameObject.SetActive (false);
		}
	}

	public CharacterScript FindCharaterByName (string name) {
		return allCharacter.Find (character => character.name == name);
	}
}
