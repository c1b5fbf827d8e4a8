/*
 * Shows or hides its own object by its active flag.
 */
using UnityEngine;

public class Map : MonoBehaviour {
	public bool active = true;

	public void SetMapActive () {
		gameObject.SetActive (active);
	}
}
