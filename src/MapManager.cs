/*
 * Registers itself as the static instance, then calls SetMapActive on each entry of myMaps.
 */
using UnityEngine;

public class MapManager : MonoBehaviour {
	
	public static MapManager instance;
	public Map[] myMaps;

	private void Awake(){
		instance = this;

		SetActiveMaps ();
	}

	public void SetActiveMaps(){
		for (int i = 0; i < myMaps.GetLength (0); i++) {
			myMaps [i].SetMapActive ();
		}
	}
}
