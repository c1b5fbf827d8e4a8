// Stand-in for the Ferr2D terrain asset's path component: it keeps the path's points (local to the object); no mesh is built.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour {
	public List<Vector2> pathVerts = new List<Vector2> ();
	// Host: the points as last re-centred (callers may clear pathVerts afterwards).
	public Vector2[] builtVerts = new Vector2[0];

	// Moves the object to the centre of the points' bounds, keeping their world positions.
	public void ReCenter () {
		if (pathVerts.Count > 0) {
			Vector2 min = pathVerts[0], max = pathVerts[0];
			foreach (Vector2 v in pathVerts) {
				min = new Vector2 (Mathf.Min (min.x, v.x), Mathf.Min (min.y, v.y));
				max = new Vector2 (Mathf.Max (max.x, v.x), Mathf.Max (max.y, v.y));
			}
			Vector2 c = (min + max) / 2;
			for (int i = 0; i < pathVerts.Count; i++) pathVerts[i] -= c;
			transform.position += (Vector3)c;
		}
		builtVerts = pathVerts.ToArray ();
	}
}
