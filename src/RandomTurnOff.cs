/*
 * Shows this object with probability chance and resets all its Items, otherwise hides it. Init
 * gathers Items from this object and its children and must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomTurnOff : RandomItems {
   public float chance = 0.5f;
   private List<Item> itemList;
   private bool initCalled;

   public override void Init(bool turnOnAll = false) {
      if (!gameObject.activeSelf && turnOnAll) {
         gameObject.SetActive (true);
      }
      itemList = new List<Item> (GetComponentsInChildren<Item>());
      Item it = GetComponent<Item> ();
      if (it != null) {
         itemList.Add (it);
      }
      foreach (Item i in itemList) {
         i.Init ();
      }
      initCalled = true;
   }

   public override void Randomize() {
      if (!initCalled)
         Debug.LogError ("Init () is not called yet",gameObject);
      // Random.value lies in 0..1, so chance 0.5 shows the object about half the time and chance 0
      // or below never does.
      if (Random.value < chance) {
         if (!gameObject.activeSelf)
            gameObject.SetActive (true);
         foreach (Item item in itemList) {
            item.Reset ();
         }
      } else {
         if (gameObject.activeSelf)
            gameObject.SetActive (false);
      }
   }
}
