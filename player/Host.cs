/*
 * Drives the engine from outside: Start resets it, registers scenes 0 to 2 with their builders and
 * loads scene 0. Wait, Tap, Key and Send advance the engine in fixed frames of 1/60 s, so
 * simulated time depends only on the frame count, never on real time. All walks the live hierarchy
 * depth-first; Find, Click and Look build on that walk and return their outcome as text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// The host's part of the Unity player: registers the scenes, runs frames and feeds typed input.
public static class Host {

	public const float FrameTime = 1f / 60f;

	public static void Start () {
		Engine.Reset ();
		Engine.RegisterScene (0, LoadingScene.Create);
		Engine.RegisterScene (1, MenuScene.Create);
		Engine.RegisterScene (2, GameScene.Create);
		Engine.LoadScene (0);
	}

	public static void Wait (float seconds, bool paced = false) {
		var clock = Stopwatch.StartNew ();
		// Seconds are rounded to whole frames: 0.5 s gives 30 frames, and 0.005 s gives none.
		int frames = Mathf.RoundToInt (seconds / FrameTime);
		for (int i = 0; i < frames && !Engine.quitRequested; i++) {
			Engine.Frame (FrameTime);
			if (paced) {
				// Sleeps until real time reaches the due time of frame i+1, e.g. about 166 ms
				// after frame 10; a slow frame is never made up for, so pacing may lag behind but
				// never runs ahead.
				int ahead = (int)((i + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
				if (ahead > 0) Thread.Sleep (ahead);
			}
		}
	}

	public static IEnumerable<GameObject> All (bool activeOnly) {
		var stack = new Stack<Transform> ();
		var roots = new List<GameObject> (Engine.Roots);
		// Roots and then children are pushed in reverse so they pop in order, which gives a
		// pre-order walk in sibling order.
		for (int i = roots.Count - 1; i >= 0; i--) stack.Push (roots [i].transform);
		while (stack.Count > 0) {
			var t = stack.Pop ();
			// An inactive object is skipped together with its whole subtree, because its children
			// are never pushed.
			if (activeOnly && !t.gameObject.activeInHierarchy) continue;
			yield return t.gameObject;
			for (int i = t.childCount - 1; i >= 0; i--) stack.Push (t.GetChild (i));
		}
	}

	public static GameObject Find (string name) {
		// Returns the first match in that pre-order, so later objects with the same name are never
		// found.
		foreach (var go in All (true))
			if (go.name == name) return go;
		return null;
	}

	public static string Click (string name) {
		Button button = null;
		foreach (var go in All (true))
			if (go.name == name && (button = go.GetComponent<Button> ()) != null) break;
		if (button == null) return "no active button named " + name;
		if (!button.interactable) return name + " is not interactable";
		// The listeners run at once, with no engine frame.
		button.onClick.Invoke ();
		return "clicked " + name;
	}

	public static Vector3 ScreenPoint (GameObject go) {
		var root = go.transform;
		while (root.parent != null) root = root.parent;
		// Uses the first camera under the object's own root, otherwise the CameraScript camera;
		// with neither, the result is (0, 0, 0).
		Camera camera = root.GetComponentInChildren<Camera> ();
		if (camera == null && CameraScript.instance != null) camera = CameraScript.instance.GetComponent<Camera> ();
		return camera == null ? Vector3.zero : camera.WorldToScreenPoint (go.transform.position);
	}

	public static string Tap (string name) {
		var go = Find (name);
		return go == null ? "no active object named " + name : Tap ((Vector2)ScreenPoint (go));
	}

	public static string Tap (Vector2 point) {
		// Began and Ended each get their own frame, so every tap costs two frames.
		Input.SetTouches (new Touch { fingerId = 0, position = point, phase = TouchPhase.Began });
		Engine.Frame (FrameTime);
		Input.SetTouches (new Touch { fingerId = 0, position = point, phase = TouchPhase.Ended });
		Engine.Frame (FrameTime);
		return "tapped " + point;
	}

	public static string Key (string name) {
		KeyCode key;
		// Parsing ignores case, so "space" and "Space" both work.
		if (!Enum.TryParse (name, true, out key)) return "unknown key " + name;
		Input.SetKeyDown (key);
		Engine.Frame (FrameTime);
		return "pressed " + key;
	}

	public static void Send (string message, bool value) {
		Engine.SendToAll (message, value);
		Engine.Frame (FrameTime);
	}

	public static void SetScreen (int width, int height, float dpi) {
		// A dpi of 0 or below keeps the current Screen.dpi.
		Screen.Setup (width, height, dpi > 0 ? dpi : Screen.dpi);
	}

	public static string Look (string name) {
		var text = new StringBuilder ();
		// An empty name describes every active root; any other name describes only the first
		// active match.
		if (name == "") {
			foreach (var root in Engine.Roots)
				if (root.activeSelf) Describe (root.transform, 0, text);
		} else {
			var go = Find (name);
			if (go == null) return "no active object named " + name + "\n";
			Describe (go.transform, 0, text);
		}
		return text.ToString ();
	}

	static void Describe (Transform t, int depth, StringBuilder text) {
		var go = t.gameObject;
		var p = t.position;
		var s = ScreenPoint (go);
		// Indents two spaces per depth, prints world position to two decimals and the screen point
		// rounded to whole pixels.
		text.Append (' ', depth * 2).AppendFormat ("{0} ({1:0.##}, {2:0.##}, {3:0.##}) screen ({4:0}, {5:0})", go.name, p.x, p.y, p.z, s.x, s.y);
		var label = go.GetComponent<Text> ();
		if (label != null && label.enabled) text.Append (" text \"").Append (label.text).Append ('"');
		var image = go.GetComponent<Image> ();
		if (image != null && image.enabled) text.AppendFormat (" image {0} alpha {1:0.##}", image.sprite == null ? "none" : image.sprite.name, image.color.a);
		var sprite = go.GetComponent<SpriteRenderer> ();
		if (sprite != null && sprite.enabled) text.AppendFormat (" sprite {0} alpha {1:0.##}", sprite.sprite == null ? "none" : sprite.sprite.name, sprite.color.a);
		foreach (var source in go.GetComponents<AudioSource> ()) {
			// A playing source reports lastPlayed when it is set, otherwise its assigned clip.
			var clip = source.isPlaying && source.lastPlayed != null ? source.lastPlayed : source.clip;
			if (clip != null) text.AppendFormat (" sound {0}{1}{2}", clip.name, source.isPlaying ? " playing" : "", source.mute ? " muted" : "");
		}
		var button = go.GetComponent<Button> ();
		if (button != null) text.Append (button.interactable ? " button" : " button (not interactable)");
		text.AppendLine ();
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Describe (child, depth + 1, text);
	}
}
