/*
 * Turns off every sprite renderer on this object and its children as soon as it wakes, so none of
 * them is drawn.
 */
using UnityEngine;

public class DefaultBlock : MonoBehaviour {
  // used in block selection gizmo
  public bool color0 = true;
  public bool color1 = false;
  public bool color2 = false;
  [SerializeField]
  bool alwaysShowGizmos = true;

  void Awake() {
    SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
    foreach(var sr in srs) {
      sr.enabled = false;
    }
  }
}
