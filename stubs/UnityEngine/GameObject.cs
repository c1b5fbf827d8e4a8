// Stand-in for the Unity engine (UnityEngine): GameObject — components, activation, tags, lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeSelfField = true, asset, kept;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here, while Unity throws for a tag not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name, params Type[] components) : this (name, Array.IndexOf (components, typeof (RectTransform)) >= 0) {
			foreach (var t in components) AddComponent (t);
		}
		internal GameObject (string name, bool rect) {
			this.name = name;
			transform = rect ? new RectTransform () : new Transform ();
			Attach (transform);
			Engine.all.Add (this);
		}

		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy { get { return activeSelfField && (transform.p is null || transform.p.gameObject.activeInHierarchy); } }

		public void SetActive (bool value) {
			if (activeSelfField == value) return;
			activeSelfField = value;
			Engine.SyncTree (this);
		}

		public bool CompareTag (string tag) { return this.tag == tag; }

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }
		public Component AddComponent (Type componentType) {
			if (componentType == typeof (RectTransform)) return ToRect ();
			Component c = Attach ((Component)Activator.CreateInstance (componentType, true));
			if (c is Behaviour b) b.Sync ();
			return c;
		}

		internal Component Attach (Component c) {
			c.go = this;
			components.Add (c);
			if (c is Behaviour b) Engine.behaviours.Add (b);
			return c;
		}

		RectTransform ToRect () {
			if (transform is RectTransform r) return r;
			Transform t = transform;
			r = new RectTransform { go = this, lp = t.lp, lr = t.lr, ls = t.ls, p = t.p };
			r.children.AddRange (t.children);
			foreach (var ch in r.children) ch.p = r;
			if (!(t.p is null)) t.p.children[t.p.children.IndexOf (t)] = r;
			components[0] = r;
			transform = r;
			t.destroyed = true;
			return r;
		}

		public Component GetComponent (Type type) {
			foreach (var c in components) if (type.IsInstanceOfType (c)) return c;
			return null;
		}
		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }
		public T[] GetComponents<T> () { return components.OfType<T> ().ToArray (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) {
			T[] all = GetComponentsInChildren<T> (includeInactive);
			return all.Length > 0 ? all[0] : default (T);
		}
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			var list = new List<T> ();
			Collect (includeInactive, list);
			return list.ToArray ();
		}
		void Collect<T> (bool includeInactive, List<T> list) {
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange (components.OfType<T> ());
			foreach (var t in transform.children) t.gameObject.Collect (includeInactive, list);
		}
		public T GetComponentInParent<T> () {
			for (Transform t = transform; !(t is null); t = t.p)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent (typeof (T)) is T c) return c;
			return default (T);
		}

		/// <summary>
		/// An undefined tag gives an empty array here, where Unity throws instead.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Engine.all.FindAll (g => !g.destroyed && !g.asset && g.tag == tag && g.activeInHierarchy).ToArray ();
		}

		public void SendMessage (string methodName, object value = null) {
			if (!Engine.Send (this, methodName, value)) Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}
	}
}
