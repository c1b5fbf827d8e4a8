using UnityEngine;

/// <summary>
/// A block of width by height cells that a character with wallBreak breaks; hidden until its chunk is restored.
/// </summary>
public class Breakable : Item {
	public int width = 1;
	public int height = 1;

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

	public void Impact () {
		TurnOff ();
	}
}
