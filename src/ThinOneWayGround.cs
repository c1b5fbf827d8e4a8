using UnityEngine;
using System.Collections;

/// <summary>
/// Thin ice: a landing breaks it breakDelay seconds later; hidden until its chunk is restored.
/// </summary>
public class ThinOneWayGround : Item {
	public float breakDelay = 0.3f;

	/// <summary>
	/// landingSpeed is the vertical speed at landing (negative when falling).
	/// </summary>
	public void Impact (float landingSpeed) {
		if (active) {
			StartCoroutine (Break ());
		}
	}

	IEnumerator Break () {
		yield return new WaitForSeconds (breakDelay);
		TurnOff ();
	}
}
