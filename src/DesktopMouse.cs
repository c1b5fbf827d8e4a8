/*
 * Draws a sprite cursor in world space. Awake switches the object off and keeps the starting
 * sprite. Once the object is switched on, each LateUpdate shows the pressed sprite while the left
 * button is held and moves the cursor to the world point under the mouse.
 */
using UnityEngine;

public class DesktopMouse : MonoBehaviour {
  public bool disableCursor = true;
  // that sprite is used when the mouse is pressed
  public Sprite pressedSprite;
  Transform cachedTransform;

  Sprite normalSprite;
  SpriteRenderer spriteRenderer;

  void Awake() {
    gameObject.SetActive(false);
    cachedTransform = transform;
    spriteRenderer = GetComponent<SpriteRenderer>();
    if(pressedSprite == null) {
      Debug.LogError("pressedSprite is null", gameObject);
    }
    if(spriteRenderer == null) {
      Debug.LogError("SpriteRenderer is missing", gameObject);
    }
    normalSprite = spriteRenderer.sprite;
  }

  void LateUpdate() {
    if(Input.GetMouseButtonDown(0)) {
      spriteRenderer.sprite = pressedSprite;
    }
    if(Input.GetMouseButtonUp(0)) {
      spriteRenderer.sprite = normalSprite;
    }

    cachedTransform.position = CameraScript.instance.WorldPosition(Input.mousePosition);
  }
}
