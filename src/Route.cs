using UnityEngine;

/// <summary>
/// A respawn point in a chunk; a character holds the one it respawns on with temporaryDisabled.
/// </summary>
public class Route : MonoBehaviour {
	public bool valid = true;
	[HideInInspector] public bool temporaryDisabled;
}
