/*
 * Turns on amount randomly chosen direct children and turns the rest off, resetting the Items
 * under each chosen child. Init gives each child a contiguous range in itemList, its descendants'
 * Items first and its own Item last, so Randomize can reset a child's Items by index. Init must
 * run before Randomize.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomSelect : RandomItems {
   public int amount = 1;
   public bool canBeEmpty = false;
   private List<Transform> children = null;
   private bool initCalled = false;
   private List<Transform> onList;
   private List<Item> itemList;
   private Dictionary<Transform, int> itemMinIndex;
   private Dictionary<Transform, int> itemMaxIndex;

   public override void Init(bool turnOnAll = false) {
      itemList = new List<Item> ();
      itemMinIndex = new Dictionary<Transform, int> ();
      itemMaxIndex = new Dictionary<Transform, int> ();
      children = new List<Transform> ();
      int itemIndex = 0;
      // With turnOnAll, inactive children are activated first so their Items can be found.
      foreach (Transform child in transform) {
         if (!child.gameObject.activeSelf && turnOnAll) {
            child.gameObject.SetActive (true);
         }
         children.Add (child);
         itemMinIndex.Add (child, itemIndex);
         // GetComponentsInChildren includes the child's own Item, which is added after them.
         Item[] its = child.GetComponentsInChildren<Item> ();
         foreach (Item i in its) {
            if (i.transform == child) continue;
            i.Init ();
            itemList.Add (i);
            itemIndex++;
         }
         itemMaxIndex.Add (child, itemIndex);
         Item it = child.GetComponent<Item> ();
         if (it != null) {
            it.Init ();
            itemList.Add (it);
            itemIndex++;
         }
         // The range end now also covers the child's own Item.
         itemMaxIndex [child] = itemIndex;
      }
      onList = new List<Transform> ();
      initCalled = true;
   }

   public override void Randomize() {
      if (!initCalled)
         Debug.LogError ("Init () is not called yet",gameObject);
      // When amount exceeds the child count nothing changes.
      if (amount <= children.Count) {
         var _amount = amount;
         // With canBeEmpty one fewer child is shown with probability 1/(n+1); e.g. 4 children give
         // a one-in-five chance, and amount 1 then shows none.
         if (canBeEmpty && Random.Range (0, children.Count+1) == 0)
            _amount--;
         // Picks by retry until enough distinct children are chosen; the amount check above lets
         // this end.
         while (onList.Count < _amount) {
            Transform child = children [Random.Range (0, children.Count)];
            if (!onList.Contains (child)) {
               onList.Add (child);
            }
         }
         foreach (Transform child in children) {
            if (onList.Contains (child)) {
               int minIndex = itemMinIndex [child];
               int maxIndex = itemMaxIndex [child];
               if (!child.gameObject.activeSelf) {
                  child.gameObject.SetActive (true);
               }
               for (int i = minIndex; i < maxIndex; i++) {
                  itemList [i].Reset ();
               }
            } else {
               if (child.gameObject.activeSelf) {
                  child.gameObject.SetActive (false);
               }
            }
         }
         onList.Clear ();
      }
   }
}
