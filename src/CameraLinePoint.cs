using UnityEngine;

/// <summary>
/// Marks a point of the camera line in a chunk.
/// </summary>
public class CameraLinePoint : MonoBehaviour {
}
