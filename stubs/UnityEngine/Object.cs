// Stand-in for the Unity engine (UnityEngine): Object — identity, null once destroyed, Instantiate as a deep copy, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		static int lastId;
		internal int id = ++lastId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString () { return name + " (" + GetType ().FullName + ")"; }
		public override int GetHashCode () { return id; }
		public override bool Equals (object other) { return other is Object o ? this == o : other == null && !this; }

		public static implicit operator bool (Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator == (Object a, Object b) { bool x = a, y = b; return x && y ? ReferenceEquals (a, b) : x == y; }
		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static Object Instantiate (Object original) { return Clone (original, null, false, default, default); }
		public static Object Instantiate (Object original, Transform parent) { return Clone (original, parent, false, default, default); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Clone (original, null, true, position, rotation); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone (original, parent, true, position, rotation); }
		public static T Instantiate<T> (T original) where T : Object { return (T)Instantiate ((Object)original); }
		public static T Instantiate<T> (T original, Transform parent) where T : Object { return (T)Instantiate ((Object)original, parent); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate ((Object)original, position, rotation); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate ((Object)original, position, rotation, parent); }

		public static void Destroy (Object obj, float t = 0f) {
			if (obj) Engine.doomed.Add (new KeyValuePair<Object, double> (obj, Time.t + t));
		}
		public static void DestroyImmediate (Object obj) { Engine.Kill (obj); }
		public static void DontDestroyOnLoad (Object target) {
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			// Here a child object marks its whole root as kept, whereas Unity applies
			// DontDestroyOnLoad only to root objects and just logs a warning for a child.
			if (g) g.transform.root.gameObject.kept = true;
		}

		// The copy: the hierarchy and its components first, then fields, then Awake/OnEnable.
		static Object Clone (Object original, Transform parent, bool place, Vector3 position, Quaternion rotation) {
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null) {
				// A non-scene object is copied with MemberwiseClone, so its lists and other
				// reference fields stay shared with the original, whereas Unity's Instantiate
				// copies the serialized data into new collections.
				var o = (Object)original.MemberwiseClone ();
				o.id = ++lastId;
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree (src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map) {
				if (!(pair.Key is Component c) || c is Transform) continue;
				if (c is Behaviour b) ((Behaviour)pair.Value).enabledField = b.enabledField;
				foreach (var f in Fields (c.GetType ())) f.SetValue (pair.Value, Copy (f.GetValue (c), map, 0));
			}
			Transform rt = root.transform;
			if (!(parent is null)) { rt.p = parent; parent.children.Add (rt); }
			if (place) { rt.position = position; rt.rotation = rotation; }
			Engine.SyncTree (root);
			return map[original];
		}

		static GameObject CopyTree (GameObject s, Dictionary<Object, Object> map) {
			var g = new GameObject (s.name, s.transform is RectTransform);
			g.tag = s.tag;
			g.activeSelfField = s.activeSelfField;
			Transform a = s.transform, b = g.transform;
			b.lp = a.lp; b.lr = a.lr; b.ls = a.ls;
			if (a is RectTransform ra) ((RectTransform)b).sizeDelta = ra.sizeDelta;
			map[s] = g;
			map[a] = b;
			foreach (var c in s.components)
				if (!(c is Transform)) map[c] = g.Attach ((Component)Activator.CreateInstance (c.GetType (), true));
			foreach (var ch in a.children) {
				Transform k = CopyTree (ch.gameObject, map).transform;
				k.p = b;
				b.children.Add (k);
			}
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]> ();

		// Fields Unity would serialize: all of an engine type's, a script's public or [SerializeField] ones.
		static FieldInfo[] Fields (Type t) {
			if (fieldCache.TryGetValue (t, out var found)) return found;
			var list = new List<FieldInfo> ();
			for (var k = t; k != null && k != typeof (MonoBehaviour) && k != typeof (Behaviour) && k != typeof (Component) && k != typeof (Object) && k != typeof (object); k = k.BaseType)
				foreach (var f in k.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (k.Assembly == typeof (Object).Assembly || (f.IsPublic || f.IsDefined (typeof (SerializeField), false)) && !f.IsDefined (typeof (NonSerializedAttribute), false) && !f.IsInitOnly && Serializable (f.FieldType))
						list.Add (f);
			return fieldCache[t] = list.ToArray ();
		}

		static bool Serializable (Type t) {
			if (t.IsArray) return t.GetArrayRank () == 1 && Single (t.GetElementType ());
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) return Single (t.GetGenericArguments ()[0]);
			return Single (t);
		}

		static bool Single (Type t) {
			if (typeof (Delegate).IsAssignableFrom (t)) return false;
			return t.IsPrimitive || t.IsEnum || t == typeof (string) || typeof (Object).IsAssignableFrom (t) || t.Assembly == typeof (Object).Assembly
				|| t.IsDefined (typeof (SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !t.IsArray && t.Assembly != typeof (object).Assembly;
		}

		static object Copy (object v, Dictionary<Object, Object> map, int depth) {
			if (v == null || v is string) return v;
			if (v is Object o) return map.TryGetValue (o, out var m) ? m : o;
			Type t = v.GetType ();
			if (t.IsPrimitive || t.IsEnum || depth > 10 || t.IsValueType && t.Assembly == typeof (Object).Assembly) return v;
			if (v is Delegate d) {
				Delegate r = null;
				foreach (var x in d.GetInvocationList ())
					r = Delegate.Combine (r, x.Target is Object xo && map.TryGetValue (xo, out var xm) ? Delegate.CreateDelegate (x.GetType (), xm, x.Method) : x);
				return r;
			}
			if (v is Array a) {
				if (a.Rank != 1) return v;
				var n = (Array)a.Clone ();
				for (int i = 0; i < n.Length; i++) n.SetValue (Copy (a.GetValue (i), map, depth + 1), i);
				return n;
			}
			if (v is IList l) {
				var n = (IList)Activator.CreateInstance (t);
				foreach (var x in l) n.Add (Copy (x, map, depth + 1));
				return n;
			}
			if (v is IDictionary dict) {
				var n = (IDictionary)Activator.CreateInstance (t);
				foreach (DictionaryEntry e in dict) n[Copy (e.Key, map, depth + 1)] = Copy (e.Value, map, depth + 1);
				return n;
			}
			if (t.Assembly != typeof (Object).Assembly && !Serializable (t)) return v;
			object c = t.IsValueType ? v : t.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance (t, true) : RuntimeHelpers.GetUninitializedObject (t);
			foreach (var f in Fields (t)) f.SetValue (c, Copy (f.GetValue (v), map, depth + 1));
			return c;
		}
	}
}
