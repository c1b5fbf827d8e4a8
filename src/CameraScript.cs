/*
 * Each LateUpdate places the camera from the spawner's origo: locked, it takes origo whole;
 * unlocked, it takes the map's camera position for origo.x but keeps origo.x. Without a spawner
 * the camera is left where it is.
 */
using UnityEngine;

/// <summary>
/// The game camera: follows the character spawner, and after the start button the map's camera line.
/// </summary>
public class CameraScript : MonoBehaviour {

	public static CameraScript instance;
	public Transform cachedTransform { get; private set; }
	/// <summary>
	/// World size of the view on the z = 0 plane.
	/// </summary>
	public Vector2 cameraSize { get; private set; }
	private Camera cam;
	private CharacterSpawner spawner;
	private bool locked;

	void Awake () {
		instance = this;
		cachedTransform = transform;
		cam = GetComponent<Camera> ();
		UpdateCameraSize ();
	}

	void LateUpdate () {
		if (spawner != null) {
			Vector3 origo = spawner.origo;
			if (locked) {
				// Copies z as well, so the camera's depth becomes the spawner's.
				cachedTransform.position = origo;
			} else {
				Vector3 pos = MapGenerator.instance.GetCameraPosition (origo.x);
				pos.x = origo.x;
				cachedTransform.position = pos;
			}
		}
		// Runs after the move, so the size reflects this frame's depth.
		UpdateCameraSize ();
	}

	void UpdateCameraSize () {
		cameraSize = WorldPosition (new Vector3 (cam.pixelWidth, cam.pixelHeight)) - WorldPosition (Vector3.zero);
	}

	public Vector3 WorldPosition (Vector3 screenPoint) {
		// The distance to the z = 0 plane: a camera at z = -10 gives 10.
		screenPoint.z = -cachedTransform.position.z;
		return cam.ScreenToWorldPoint (screenPoint);
	}

	public Vector3 ScreenPosition (Vector3 worldPoint) {
		return cam.WorldToScreenPoint (worldPoint);
	}

	public void SetPosition (float x) {
		Vector3 pos = cachedTransform.position;
		pos.x = x;
		cachedTransform.position = pos;
	}

	public void LockToSpawner (CharacterSpawner spawner) {
		this.spawner = spawner;
		locked = true;
	}

	public void CancelLockToSpawner () {
		// The spawner is kept, so LateUpdate goes on following it along the camera line.
		locked = false;
	}
}
