using UnityEngine;

/// <summary>
/// A block of width by height cells that a character with wallBreak breaks; hidden until its chunk is restored.
/// </summary>
public class Breakable : Item {
	public int width = 1;
	public int height = 1;

	public void Impact () {
		TurnOff ();
	}
}
