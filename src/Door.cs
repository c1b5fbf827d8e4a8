using UnityEngine;

/// <summary>
/// A workshop door; once moveNow is set it slides by openOffset.
/// </summary>
public class Door : MonoBehaviour {
	[HideInInspector] public bool moveNow;
	public Vector3 openOffset = Vector3.up * 300f;
	public float speed = 300f;

	Vector3 openPosition;

	void Awake () {
		openPosition = transform.localPosition + openOffset;
	}

	void Update () {
		if (moveNow) {
			transform.localPosition = Vector3.MoveTowards (transform.localPosition, openPosition, speed * Time.deltaTime);
		}
	}
}
