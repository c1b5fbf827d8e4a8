/*
 * Holds the jump distance and replays a child Animation from its start on each Impact.
 */
using UnityEngine;

public class Trampoline : MonoBehaviour {
	public Vector2 jumpDistance = new Vector2 (6f, 4f);

	Animation bounce;

	void Awake () {
		bounce = GetComponentInChildren<Animation> ();
	}

	public void Impact () {
		if (bounce != null) {
			bounce.Stop ();
			bounce.Play ();
		}
	}
}
