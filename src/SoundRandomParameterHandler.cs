/*
 * Gives a random pitch from min to max, both ends included.
 */
using UnityEngine;

public static class SoundRandomParameterHandler {

	public static float GetRandomPitch (float min, float max) {
		return Random.Range (min, max);
	}
}
