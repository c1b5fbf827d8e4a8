using UnityEngine;

/// <summary>
/// Chunk content that a chunk sets up once (Init), brings back each time it is reused (Reset) and that can be hidden
/// (TurnOff). By default it shows and hides its sprites; a hidden item is not active.
/// </summary>
public abstract class Item : MonoBehaviour {

	public bool active { get; private set; }

	SpriteRenderer[] spriteRenderers;

	public virtual void Init () {
		spriteRenderers = GetComponentsInChildren<SpriteRenderer> ();
		Reset ();
	}

	public virtual void Reset () {
		Show (true);
	}

	public virtual void TurnOff () {
		Show (false);
	}

	void Show (bool show) {
		active = show;
		foreach (SpriteRenderer sr in spriteRenderers) {
			sr.enabled = show;
		}
	}
}
