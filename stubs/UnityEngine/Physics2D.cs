// Stand-in for the Unity engine (UnityEngine): 2D colliders and trigger-enter detection between axis-aligned boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
		internal virtual Vector2 Extent { get { return Vector2.zero; } }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		internal override Vector2 Extent { get { return size; } }
	}

	internal static class Physics2D {
		static HashSet<long> touching = new HashSet<long> ();

		// One fixed step: pairs (one a trigger) whose world boxes begin to overlap get OnTriggerEnter2D.
		internal static void Step () {
			var boxes = new List<(Collider2D c, float x0, float x1, float y0, float y1)> ();
			foreach (var b in Engine.behaviours.ToArray ()) {
				if (!(b is Collider2D c) || !c.live) continue;
				Vector3 p = c.transform.position, s = c.transform.lossyScale;
				float x = p.x + c.offset.x * s.x, y = p.y + c.offset.y * s.y;
				float w = Math.Abs (c.Extent.x * s.x) / 2, h = Math.Abs (c.Extent.y * s.y) / 2;
				boxes.Add ((c, x - w, x + w, y - h, y + h));
			}
			boxes.Sort ((a, b) => a.x0.CompareTo (b.x0));
			var now = new HashSet<long> ();
			var enters = new List<(Collider2D, Collider2D)> ();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count && boxes[j].x0 < boxes[i].x1; j++) {
					var a = boxes[i];
					var b = boxes[j];
					// Any overlapping pair with a trigger counts here, with no Rigidbody2D needed,
					// and only enter messages are ever sent; Unity needs a Rigidbody2D on one side
					// and also sends stay and exit messages.
					if (!a.c.isTrigger && !b.c.isTrigger || a.y0 >= b.y1 || b.y0 >= a.y1) continue;
					long key = ((long)Math.Min (a.c.id, b.c.id) << 32) | (uint)Math.Max (a.c.id, b.c.id);
					now.Add (key);
					if (!touching.Contains (key)) enters.Add ((a.c, b.c));
				}
			touching = now;
			foreach (var (a, b) in enters) {
				if (a.live && b.live) Engine.Send (a.gameObject, "OnTriggerEnter2D", b);
				if (a.live && b.live) Engine.Send (b.gameObject, "OnTriggerEnter2D", a);
			}
		}

		internal static void Reset () { touching.Clear (); }
	}
}
