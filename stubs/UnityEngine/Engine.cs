// Stand-in for the Unity engine (UnityEngine): the host side that the player and tests drive — scenes, assets,
// the frame loop and message dispatch. Not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static bool quitRequested;
		public static readonly List<Exception> exceptions = new List<Exception> ();

		internal static readonly List<GameObject> all = new List<GameObject> ();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour> ();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		internal static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>> ();
		internal static bool building;
		static readonly List<(int index, AsyncOperation op, int frame)> loads = new List<(int, AsyncOperation, int)> ();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		static readonly List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>> ();

		static Engine () {
			AppDomain.CurrentDomain.AssemblyLoad += (sender, e) => Keep (e.LoadedAssembly);
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies ()) Keep (a);
		}

		// Notes the first values of the static fields of the scripts (assemblies that use the engine) and of the plugin stand-ins.
		static void Keep (Assembly a) {
			bool engine = a == typeof (Engine).Assembly;
			if (!engine && Array.Find (a.GetReferencedAssemblies (), n => n.Name == "UnityEngine") == null) return;
			Type[] types;
			try { types = a.GetTypes (); } catch (ReflectionTypeLoadException e) { types = Array.FindAll (e.Types, t => t != null); }
			foreach (var t in types)
				if (!t.ContainsGenericParameters && (!engine || t.Namespace == null))
					foreach (var f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) lock (statics) statics.Add (new KeyValuePair<FieldInfo, object> (f, f.GetValue (null)));
		}

		public static void RegisterScene (int index, Action build) { scenes[index] = build; }

		// Destroys what DontDestroyOnLoad did not keep, builds the scene, then wakes its objects in creation order.
		public static void LoadScene (int index) {
			foreach (var g in Roots) if (!g.kept) Kill (g);
			if (!scenes.TryGetValue (index, out var build)) {
				Debug.LogError ("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			building = true;
			try { build (); } finally { building = false; }
			foreach (var g in all.ToArray ())
				if (!g.destroyed && !g.asset)
					foreach (var c in g.components.ToArray ()) if (c is Behaviour b) b.Sync ();
		}

		public static void MakeAsset (GameObject root) {
			root.asset = true;
			foreach (var c in root.components) {
				if (c is Behaviour b) b.live = false;
				if (c is MonoBehaviour m) m.StopAllCoroutines ();
			}
			foreach (var t in root.transform.children) MakeAsset (t.gameObject);
		}

		public static List<GameObject> Roots { get { return all.FindAll (g => !g.destroyed && !g.asset && g.transform.p is null); } }

		public static void SendToAll (string message, params object[] args) {
			foreach (var b in behaviours.ToArray ()) if (b.live && b is MonoBehaviour) Call (b, message, args);
		}

		public static void Frame (float deltaTime) {
			Time.Advance (deltaTime);
			foreach (var b in behaviours.ToArray ())
				if (b.live && b is MonoBehaviour m && !m.started) {
					m.started = true;
					if (Call (m, "Start") is IEnumerator e) m.StartCoroutine (e);
				}
			// The loop runs as many fixed steps as the elapsed time holds, with no limit; Unity
			// caps the catch-up in one frame by Time.maximumDeltaTime.
			while (Time.ft + Time.fixedDeltaTime <= Time.t + 1e-6) {
				Time.ft += Time.fixedDeltaTime;
				Time.inFixed = true;
				Each ("FixedUpdate");
				Physics2D.Step ();
				Resume (1);
				Time.inFixed = false;
			}
			Each ("Update");
			Resume (0);
			foreach (var b in behaviours.ToArray ()) if (b.live) b.Tick ();
			Each ("LateUpdate");
			foreach (var b in behaviours.ToArray ())
				if (b.live && b is Camera c)
					try { c.Render (); } catch (TargetInvocationException e) { Report (e.InnerException); }
			Resume (2);
			var due = doomed.FindAll (d => d.Value <= Time.t);
			doomed.RemoveAll (d => d.Value <= Time.t);
			foreach (var d in due) Kill (d.Key);
			foreach (var l in loads.ToArray ())
				if (l.op == null || l.frame < Time.frameCount) {
					loads.Remove (l);
					LoadScene (l.index);
					if (l.op != null) { l.op.isDone = true; l.op.progress = 1f; }
				}
			Input.EndFrame ();
			all.RemoveAll (g => g.destroyed);
			behaviours.RemoveAll (b => b.destroyed);
			coroutines.RemoveAll (c => c.done);
		}

		// A new play session: the old objects are gone (null to scripts) and the scripts' and plugins' static
		// fields are back at their first values, as after Unity's domain reload.
		public static void Reset () {
			foreach (var g in all) {
				foreach (var c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			lock (statics) foreach (var s in statics) s.Key.SetValue (null, s.Value);
			all.Clear ();
			behaviours.Clear ();
			coroutines.Clear ();
			doomed.Clear ();
			loads.Clear ();
			scenes.Clear ();
			exceptions.Clear ();
			building = quitRequested = false;
			Application.targetFrameRate = -1;
			Time.Reset ();
			Input.Reset ();
			Physics2D.Reset ();
		}

		internal static void QueueLoad (int index, AsyncOperation op) { loads.Add ((index, op, Time.frameCount)); }

		static void Each (string message) {
			foreach (var b in behaviours.ToArray ()) if (b.live && b is MonoBehaviour m && m.started) Call (m, message);
		}

		static void Resume (int phase) {
			foreach (var c in coroutines.ToArray ()) if (!c.done && c.Ready (phase)) c.Step ();
		}

		// Re-evaluates activation below g; an object that became inactive loses its coroutines.
		internal static void SyncTree (GameObject g) {
			bool on = g.activeInHierarchy;
			foreach (var c in g.components.ToArray ()) {
				if (!on && c is MonoBehaviour m) m.StopAllCoroutines ();
				if (c is Behaviour b) b.Sync ();
			}
			foreach (var t in g.transform.children.ToArray ()) SyncTree (t.gameObject);
		}

		internal static void Kill (Object o) {
			if (!o) return;
			if (o is GameObject g) {
				g.transform.p?.children.Remove (g.transform);
				KillTree (g);
			} else if (o is Transform) {
				Debug.LogError ("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component c) {
				c.gameObject.components.Remove (c);
				KillComponent (c);
			} else o.destroyed = true;
		}

		static void KillTree (GameObject g) {
			foreach (var c in g.components.ToArray ()) KillComponent (c);
			foreach (var t in g.transform.children.ToArray ()) KillTree (t.gameObject);
			g.destroyed = true;
		}

		static void KillComponent (Component c) {
			if (c.destroyed) return;
			if (c is Behaviour b && b.live) { b.live = false; Call (b, "OnDisable"); }
			if (c is MonoBehaviour m) {
				m.StopAllCoroutines ();
				if (m.awoken) Call (m, "OnDestroy");
			}
			c.destroyed = true;
		}

		// A message method by name, private ones and those of base classes included.
		internal static MethodInfo Find (Type type, string name) {
			if (methods.TryGetValue ((type, name), out var m)) return m;
			for (var k = type; m == null && k != null; k = k.BaseType)
				foreach (var x in k.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && x.GetParameters ().Length <= 2) { m = x; break; }
			return methods[(type, name)] = m;
		}

		internal static object Call (object target, string name, params object[] args) {
			var m = Find (target.GetType (), name);
			return m == null ? null : Invoke (m, target, args);
		}

		static object Invoke (MethodInfo m, object target, object[] args) {
			try { return m.Invoke (target, m.GetParameters ().Length == 0 ? null : args); }
			catch (Exception e) { Report (e is TargetInvocationException t ? t.InnerException : e); }
			return null;
		}

		// SendMessage to every script on g; an AnimationEvent gives the parameter that the method takes.
		internal static bool Send (GameObject g, string name, object value) {
			bool any = false;
			foreach (var c in g.components.ToArray ()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				var m = Find (c.GetType (), name);
				if (m == null) continue;
				any = true;
				var ps = m.GetParameters ();
				object arg = value;
				if (value is AnimationEvent e && ps.Length == 1 && ps[0].ParameterType != typeof (AnimationEvent)) {
					Type p = ps[0].ParameterType;
					arg = p == typeof (string) ? e.stringParameter : p == typeof (float) ? e.floatParameter : p == typeof (int) ? e.intParameter : (object)e.objectReferenceParameter;
				}
				Invoke (m, c, new[] { arg });
			}
			return any;
		}

		internal static void Report (Exception e) {
			exceptions.Add (e);
			Debug.LogError (e.ToString ());
		}
	}
}
