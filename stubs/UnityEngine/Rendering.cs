// Stand-in for the Unity engine (UnityEngine): renderers, sprites, particles, camera, canvas, render textures, materials and Graphics.Blit (nothing is drawn; results are recorded).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Renderer : Component {
		public bool enabled = true;
		public string sortingLayerName = "Default";
	}

	public class Sprite : Object {
		public Rect rect, textureRect;
		public float pixelsPerUnit = 100;
		// Host: a sprite of width x height pixels.
		public static Sprite Create (string name, float width, float height, float pixelsPerUnit = 100) {
			Sprite s = new Sprite ();
			s.name = name; s.rect = s.textureRect = new Rect (0, 0, width, height); s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true, playOnAwake = true;
		/// <summary>
		/// isPlaying starts false even when playOnAwake is true, and nothing here starts it; in
		/// Unity such a system starts playing by itself when it wakes.
		/// </summary>
		public bool isPlaying { get; private set; }
		public void Play (bool withChildren = true) { isPlaying = true; }
		public void Stop (bool withChildren = true) { isPlaying = false; }
	}

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f;
		// Host: the screen image that the last Render() wrote.
		public RenderTexture lastOutput;
		/// <summary>
		/// The camera here always covers the whole screen, whereas Unity scales pixelWidth and
		/// pixelHeight by the camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		Vector2 HalfView (float depth) {
			float h = orthographic ? orthographicSize : depth * Mathf.Sin (fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos (fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2 (h * aspect, h);
		}
		public Vector3 WorldToScreenPoint (Vector3 p) {
			Vector3 l = Quaternion.Inverse (transform.rotation) * (p - transform.position);
			Vector2 h = HalfView (l.z);
			return new Vector3 ((l.x / h.x + 1) / 2 * pixelWidth, (l.y / h.y + 1) / 2 * pixelHeight, l.z);
		}
		public Vector3 ViewportToWorldPoint (Vector3 v) {
			Vector2 h = HalfView (v.z);
			return transform.position + transform.rotation * new Vector3 ((v.x * 2 - 1) * h.x, (v.y * 2 - 1) * h.y, v.z);
		}
		public Vector3 ScreenToWorldPoint (Vector3 s) {
			return ViewportToWorldPoint (new Vector3 (s.x / pixelWidth, s.y / pixelHeight, s.z));
		}
		// Renders the view, then passes it through each enabled OnRenderImage on this object in order.
		public void Render () {
			RenderTexture src = new RenderTexture (pixelWidth, pixelHeight, 24) { name = name };
			var effects = new List<KeyValuePair<MonoBehaviour, MethodInfo>> ();
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour> ()) {
				MethodInfo m = b.enabled ? b.GetType ().GetMethod ("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof (RenderTexture), typeof (RenderTexture) }, null) : null;
				if (m != null && !m.IsAbstract) effects.Add (new KeyValuePair<MonoBehaviour, MethodInfo> (b, m));
			}
			RenderTexture final = new RenderTexture (pixelWidth, pixelHeight, 24) { name = "screen" };
			if (effects.Count == 0) Graphics.Blit (src, final);
			for (int i = 0; i < effects.Count; i++) {
				RenderTexture dst = i == effects.Count - 1 ? final : new RenderTexture (pixelWidth, pixelHeight, 24);
				effects[i].Value.Invoke (effects[i].Key, new object[] { src, dst });
				src = dst;
			}
			lastOutput = final;
		}
	}

	public class Canvas : Behaviour {
		public float planeDistance = 100;
		public Camera worldCamera;
	}

	public class RenderTexture : Object {
		public int width, height, depth;
		// Host: the material of the last Graphics.Blit into this texture.
		public Material blitMaterial;
		public RenderTexture (int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Material : Object {
		Dictionary<string, float> floats = new Dictionary<string, float> ();
		public Material (string shaderName) { name = shaderName; }
		public void SetFloat (string name, float value) { floats[name] = value; }
		public float GetFloat (string name) { float v; return floats.TryGetValue (name, out v) ? v : 0; }
	}

	public static class Graphics {
		public static void Blit (RenderTexture source, RenderTexture dest, Material mat = null, int pass = -1) {
			// Here Blit only records the material on the destination and moves no pixels, whereas
			// Unity copies the source into the destination through the material's shader.
			if (dest != null) dest.blitMaterial = mat;
		}
	}
}
