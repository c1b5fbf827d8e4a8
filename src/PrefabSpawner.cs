/*
 * Instantiates prefab as a sibling of this object, at its local position and, when the flags are
 * set, with its local rotation and scale; unless this object is tagged PrefabSpawner it only logs
 * an error.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour {
   public GameObject prefab;
   public bool rotation = true;
   public bool scale = true;

   public void Spawn() {
      if (!gameObject.CompareTag("PrefabSpawner")) {
         Debug.LogError ("This gameObject is not tagged as 'PrefabSpawner'",gameObject);
         return;
      }
      if (prefab == null)
         Debug.LogError ("prefab is null",gameObject);
      GameObject go = Instantiate (prefab);
      Transform goTransform = go.transform; 
      Transform transform = this.transform;
      // The parent is set first so the copied local values are taken in the same parent space as
      // this object's.
      goTransform.parent = transform.parent;
      goTransform.localPosition = transform.localPosition;
      if (rotation)
         goTransform.localRotation = transform.localRotation;
      if (scale)
         goTransform.localScale = transform.localScale;
   }
}
