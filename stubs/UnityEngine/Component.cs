// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (messages, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>
		/// This is a plain string comparison, so an undefined tag just gives false, where Unity
		/// logs an error.
		/// </summary>
		public bool CompareTag (string tag) { return go.tag == tag; }

		public Component GetComponent (Type type) { return go.GetComponent (type); }
		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public T[] GetComponents<T> () { return go.GetComponents<T> (); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return go.GetComponentInChildren<T> (includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return go.GetComponentsInChildren<T> (includeInactive); }
		public T GetComponentInParent<T> () { return go.GetComponentInParent<T> (); }
	}

	public class Behaviour : Component {
		internal bool enabledField = true, live, awoken;

		public bool enabled {
			get { return enabledField; }
			set { if (enabledField != value) { enabledField = value; Sync (); } }
		}

		// Awake on first activation, then OnEnable/OnDisable as "active and enabled" changes.
		internal void Sync () {
			if (destroyed || go.asset || Engine.building) return;
			bool on = go.activeInHierarchy;
			if (on && !awoken) {
				awoken = true;
				Engine.Call (this, "Awake");
				on = go.activeInHierarchy;
			}
			bool want = on && enabledField && !destroyed;
			if (want == live) return;
			live = want;
			Engine.Call (this, want ? "OnEnable" : "OnDisable");
		}

		internal virtual void Tick () { }
	}

	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> routines = new List<Coroutine> ();
		internal bool started;

		public Coroutine StartCoroutine (IEnumerator routine) { return Begin (routine, null); }
		public Coroutine StartCoroutine (string methodName, object value = null) {
			var m = Engine.Find (GetType (), methodName);
			if (m == null) { Debug.LogError ("Coroutine '" + methodName + "' couldn't be started!", this); return null; }
			var routine = (IEnumerator)m.Invoke (this, m.GetParameters ().Length == 0 ? null : new[] { value });
			return Begin (routine, methodName);
		}

		Coroutine Begin (IEnumerator routine, string method) {
			if (!go.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine, method = method };
			routines.Add (c);
			Engine.coroutines.Add (c);
			c.Step ();
			return c;
		}

		public void StopCoroutine (IEnumerator routine) { Stop (c => c.routine == routine); }
		public void StopCoroutine (Coroutine routine) { Stop (c => c == routine); }
		public void StopCoroutine (string methodName) { Stop (c => c.method == methodName); }
		public void StopAllCoroutines () { Stop (c => true); }

		void Stop (Predicate<Coroutine> match) {
			foreach (var c in routines) if (match (c)) c.done = true;
			routines.RemoveAll (match);
		}
	}
}
