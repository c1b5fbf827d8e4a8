using UnityEngine;

/// <summary>
/// Chunk content that a chunk sets up once (Init), brings back each time it is reused (Reset) and that can be hidden (TurnOff).
/// </summary>
public abstract class Item : MonoBehaviour {
	public abstract void Init ();
	public abstract void Reset ();
	public abstract void TurnOff ();
}
