// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy and local/world TRS) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler (value); } }

		public Vector3 position {
			get { return p is null ? lp : p.TransformPoint (lp); }
			set { lp = p is null ? value : p.InverseTransformPoint (value); }
		}
		public Quaternion rotation {
			get { return p is null ? lr : Mul (p.rotation, lr); }
			set { lr = p is null ? value : Mul (Inverse (p.rotation), value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }
		internal Vector3 lossyScale { get { return p is null ? ls : Scale (p.lossyScale, ls); } }

		public Transform parent { get { return p; } set { SetParent (value); } }
		internal Transform root { get { return p is null ? this : p.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }

		// Like Unity's enumerator: by index over the live list of children.
		public IEnumerator GetEnumerator () {
			for (int i = 0; i < children.Count; i++) yield return children[i];
		}

		public void SetParent (Transform parent, bool worldPositionStays = true) {
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (!(p is null)) p.children.Remove (this);
			p = parent;
			if (!(parent is null)) parent.children.Add (this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 s = parent is null ? Vector3.one : parent.lossyScale;
				ls = new Vector3 (ws.x / s.x, ws.y / s.y, ws.z / s.z);
			}
			Engine.SyncTree (gameObject);
		}

		internal Vector3 TransformPoint (Vector3 point) {
			Vector3 v = lp + lr * Scale (ls, point);
			return p is null ? v : p.TransformPoint (v);
		}
		internal Vector3 InverseTransformPoint (Vector3 point) {
			Vector3 v = Inverse (lr) * ((p is null ? point : p.InverseTransformPoint (point)) - lp);
			return new Vector3 (v.x / ls.x, v.y / ls.y, v.z / ls.z);
		}

		static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }
		static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }
		static Quaternion Mul (Quaternion a, Quaternion b) {
			return new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
	}

	public sealed class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }

		public Vector2 sizeDelta;

		public void SetSizeWithCurrentAnchors (Axis axis, float size) {
			// The size always goes straight into sizeDelta, as if the anchors met at one point; in
			// Unity, with stretched anchors, sizeDelta becomes the size minus the area the anchors
			// span in the parent.
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}
}
