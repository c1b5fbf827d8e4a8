using UnityEngine;
using System.Collections;

/// <summary>
/// Thin ice: a landing breaks it breakDelay seconds later; hidden until its chunk is restored.
/// </summary>
public class ThinOneWayGround : Item {
	public float breakDelay = 0.3f;

	public bool active { get; private set; }

	SpriteRenderer[] spriteRenderers;

	public override void Init () {
		spriteRenderers = GetComponentsInChildren<SpriteRenderer> ();
		Reset ();
	}

	public override void Reset () {
		active = true;
		foreach (SpriteRenderer sr in spriteRenderers) {
			sr.enabled = true;
		}
	}

	public override void TurnOff () {
		active = false;
		foreach (SpriteRenderer sr in spriteRenderers) {
			sr.enabled = false;
		}
	}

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
