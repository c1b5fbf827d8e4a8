// Stand-in for the Unity engine (UnityEngine): Animator, Animation, clips with their events, which reach the
// GameObject's scripts by name, and linear curves on the scripts' float fields.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationEvent {
		public float time;
		public string functionName, stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public struct Keyframe {
		public float time, value;
		public Keyframe (float time, float value) { this.time = time; this.value = value; }
	}

	// Keys joined by straight lines; held flat before the first and after the last.
	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Linear (float timeStart, float valueStart, float timeEnd, float valueEnd) {
			return new AnimationCurve (new Keyframe (timeStart, valueStart), new Keyframe (timeEnd, valueEnd));
		}
		public float Evaluate (float time) {
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time) return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
			return keys[keys.Length - 1].value;
		}
	}

	public class AnimationClip : Object {
		public float length;
		public WrapMode wrapMode;
		List<AnimationEvent> list = new List<AnimationEvent> ();
		List<KeyValuePair<FieldInfo, AnimationCurve>> curves = new List<KeyValuePair<FieldInfo, AnimationCurve>> ();

		public AnimationEvent[] events { get { return list.ToArray (); } set { list = new List<AnimationEvent> (value); } }
		public void AddEvent (AnimationEvent evt) { list.Add (evt); }

		// Only curves on a float field of a script on the animated object itself (relativePath "").
		public void SetCurve (string relativePath, Type type, string propertyName, AnimationCurve curve) {
			for (; type != null; type = type.BaseType) {
				FieldInfo f = type.GetField (propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { curves.Add (new KeyValuePair<FieldInfo, AnimationCurve> (f, curve)); return; }
			}
		}

		internal void Sample (GameObject g, float time) {
			foreach (var c in curves) {
				Component target = g.GetComponent (c.Key.DeclaringType);
				if (target != null) c.Key.SetValue (target, c.Value.Evaluate (time));
			}
		}
	}

	public struct AnimatorStateInfo {
		public int fullPathHash, shortNameHash, nameHash;
		public float length, normalizedTime;
	}

	// One clip playing: sends the events whose time passes.
	internal class Playback {
		internal AnimationClip clip;
		internal float time;
		bool fresh;

		internal void Begin (AnimationClip c, float t) { clip = c; time = t; fresh = true; }

		internal void Advance (float dt, GameObject g) {
			AnimationClip c = clip;
			if (c is null) return;
			bool loop = c.wrapMode == WrapMode.Loop && c.length > 0;
			AnimationEvent[] evs = c.events;
			Array.Sort (evs, (a, b) => a.time.CompareTo (b.time));
			float from = time;
			time += dt;
			while (true) {
				float to = loop ? Math.Min (time, c.length) : time;
				c.Sample (g, to);
				foreach (var e in evs) {
					if ((fresh ? e.time < from : e.time <= from) || e.time > to) continue;
					if (!Engine.Send (g, e.functionName, e))
						Debug.LogError ("AnimationEvent '" + e.functionName + "' on animation '" + c.name + "' has no receiver! Are you missing a component?");
					if (clip != c) return;
				}
				fresh = false;
				if (!loop || time < c.length) return;
				time -= c.length;
				from = 0;
				fresh = true;
			}
		}
	}

	public class Animator : Behaviour {
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		public string defaultState;
		Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip> ();
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		string state;
		Playback play = new Playback ();

		// Host side: the clip of a state (or of the parameter that leads to it).
		public void AddState (string stateOrParameterName, AnimationClip clip) { states[stateOrParameterName] = clip; }

		public static int StringToHash (string name) {
			uint h = 2166136261;
			foreach (char ch in name) h = (h ^ ch) * 16777619;
			return (int)h;
		}

		public void SetBool (string name, bool value) {
			parameters[name] = value;
			// A true bool whose name was given to AddState jumps straight to that state's clip
			// from time 0, with no transition or blend. In Unity a parameter only feeds the
			// controller's transitions.
			if (value && state != name && states.ContainsKey (name)) Go (name);
		}
		public void SetFloat (string name, float value) { parameters[name] = value; }
		/// <summary>
		/// A registered name jumps at once, as SetBool does. Any other trigger is stored as true,
		/// and nothing here reads or resets it, unlike Unity, where the controller consumes a
		/// trigger.
		/// </summary>
		public void SetTrigger (string name) {
			if (states.ContainsKey (name)) Go (name); else parameters[name] = true;
		}

		/// <summary>
		/// The layer argument is ignored, because every state sits in one base layer.
		/// </summary>
		public void Play (string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			bool keep = float.IsNegativeInfinity (normalizedTime);
			if (keep && stateName == state) return;
			Go (stateName);
			if (!keep && !(play.clip is null)) play.time = normalizedTime * play.clip.length;
		}
		public void Play (int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			foreach (var k in states.Keys)
				if (StringToHash (k) == stateNameHash || StringToHash ("Base Layer." + k) == stateNameHash) { Play (k, layer, normalizedTime); return; }
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) {
			if (state == null) return default (AnimatorStateInfo);
			float len = play.clip is null ? 0 : play.clip.length;
			int full = StringToHash ("Base Layer." + state);
			// For a looping clip, Playback subtracts the length on each wrap, so normalizedTime
			// stays below 1 here. Unity's keeps growing by one per loop.
			return new AnimatorStateInfo { shortNameHash = StringToHash (state), fullPathHash = full, nameHash = full, length = len, normalizedTime = len > 0 ? play.time / len : 0 };
		}

		void Go (string name) {
			state = name;
			states.TryGetValue (name, out var c);
			play.Begin (c, 0);
		}

		void OnEnable () {
			if (defaultState != null) Go (defaultState);
		}

		internal override void Tick () {
			play.Advance ((updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed, gameObject);
		}
	}

	public class Animation : Behaviour {
		public AnimationClip clip;
		public bool playAutomatically = true;
		Playback play = new Playback ();

		public bool Play () {
			if (!clip) return false;
			play.Begin (clip, 0);
			return true;
		}
		public void Stop () { play.clip = null; }

		void OnEnable () {
			if (playAutomatically) Play ();
		}

		internal override void Tick () {
			play.Advance (Time.deltaTime, gameObject);
		}
	}
}
