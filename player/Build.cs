/*
 * Static helpers that build game objects, UI elements, sprites, clips and animation data in code,
 * plus reflection helpers that fill private nested types and fields. Obj and Ui create an object,
 * parent it with SetParent(parent, false) so the given local coordinates stay as written, and then
 * set its active state. Text, Image, Button and Art build on them by adding one component each.
 * Struct, List and Set reach members by name at run time, so a renamed field or nested type fails
 * only when the call runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// What a scene file would hold: objects with blank placeholder art and silent placeholder sounds.
public static class Build {

	public static GameObject Obj (string name, Transform parent = null, bool active = true) {
		var go = new GameObject (name);
		if (parent != null) go.transform.SetParent (parent, false);
		go.SetActive (active);
		return go;
	}

	/// <summary>
	/// Places the object at (x, y) in its parent's space with z 0; the grid builders use this for
	/// cell coordinates.
	/// </summary>
	public static GameObject Obj (string name, Transform parent, float x, float y) {
		var go = Obj (name, parent);
		go.transform.localPosition = new Vector3 (x, y, 0);
		return go;
	}

	public static GameObject Ui (string name, Transform parent, bool active = true) {
		// Same as Obj, but created with a RectTransform, which the UI components added on top of
		// it work with.
		var go = new GameObject (name, typeof (RectTransform));
		if (parent != null) go.transform.SetParent (parent, false);
		go.SetActive (active);
		return go;
	}

	public static Sprite Sprite (string name) {
		return UnityEngine.Sprite.Create (name, 64, 64, 100);
	}

	public static AudioClip Clip (string name, float length = 1f) {
		return new AudioClip (name, length);
	}

	public static Text Text (string name, Transform parent, string text = "") {
		var label = Ui (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	public static Image Image (string name, Transform parent, string sprite = null) {
		var image = Ui (name, parent).AddComponent<Image> ();
		if (sprite != null) image.sprite = Sprite (sprite);
		return image;
	}

	public static Button Button (string name, Transform parent, UnityAction onClick) {
		// The button's image gets a sprite named after the button itself, and the click listener
		// is added alongside any existing ones.
		var button = Image (name, parent, name).gameObject.AddComponent<Button> ();
		button.onClick.AddListener (onClick);
		return button;
	}

	public static SpriteRenderer Art (Transform parent, string name, string sprite, bool active = true) {
		var sr = Obj (name, parent, active).AddComponent<SpriteRenderer> ();
		sr.sprite = Sprite (sprite);
		return sr;
	}

	// A value of a class's private serialized struct or class, with the given field values (name, value, ...).
	public static object Struct (Type owner, string name, params object[] fields) {
		// Only non-public nested types are searched; an unknown name makes GetNestedType return
		// null, and CreateInstance then throws.
		object s = Activator.CreateInstance (owner.GetNestedType (name, BindingFlags.NonPublic));
		// Fields alternate name and value, e.g. "spawnTime", 5f; GetField without flags finds only
		// public instance fields, and because s is boxed, SetValue changes the very instance that
		// is returned, even for a struct.
		for (int i = 0; i < fields.Length; i += 2) s.GetType ().GetField ((string)fields [i]).SetValue (s, fields [i + 1]);
		return s;
	}

	// A List of a class's private serialized type.
	public static IList List (Type owner, string name, params object[] items) {
		// Builds a List<T> of the private nested type T so that Set can store it in a field of
		// that exact type; items that are not of type T make Add throw.
		var list = (IList)Activator.CreateInstance (typeof (List<>).MakeGenericType (owner.GetNestedType (name, BindingFlags.NonPublic)));
		foreach (object o in items) list.Add (o);
		return list;
	}

	public static AnimationEvent Event (float time, string function, object argument = null) {
		var e = new AnimationEvent { time = time, functionName = function };
		// Only one parameter slot is filled, chosen by the argument's runtime type; a null
		// argument, or one that is not a UnityEngine.Object, leaves objectReferenceParameter null.
		if (argument is string) e.stringParameter = (string)argument;
		else if (argument is int) e.intParameter = (int)argument;
		else if (argument is float) e.floatParameter = (float)argument;
		else e.objectReferenceParameter = argument as UnityEngine.Object;
		return e;
	}

	public static AnimationClip Anim (string name, float length, params AnimationEvent[] events) {
		var clip = new AnimationClip { name = name, length = length };
		foreach (var e in events) clip.AddEvent (e);
		return clip;
	}

	public static void Set (object target, string field, object value) {
		var type = target.GetType ();
		FieldInfo info = null;
		// Walks up the base types because these flags do not return private fields declared on a
		// base class; if no level has the field, info stays null and SetValue throws.
		for (; info == null && type != null; type = type.BaseType)
			info = type.GetField (field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		info.SetValue (target, value);
	}
}
