// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events): UI graphics, buttons, scroll rects and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public class UnityEvent {
		List<UnityAction> calls = new List<UnityAction> ();
		public void AddListener (UnityAction call) { calls.Add (call); }
		public void Invoke () { foreach (UnityAction a in calls.ToArray ()) a (); }
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : MaskableGraphic {
		public Sprite sprite;
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent ();
		// Host: a tap on the button; nothing happens unless it is interactable, enabled and active.
		public void Press () {
			if (interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke ();
		}
	}

	public class ScrollRect : MonoBehaviour {
		public RectTransform content;
		float vertical = 1;
		// Like Unity's, the content moves by the part of its height that the view does not show (1 top, 0 bottom).
		public float verticalNormalizedPosition {
			get { return vertical; }
			set {
				vertical = value;
				Vector3 p = content.localPosition;
				p.y = (1 - value) * Mathf.Max (0, content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y);
				content.localPosition = p;
			}
		}
	}

	public class GraphicRaycaster : MonoBehaviour { }
}
