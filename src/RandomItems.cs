/*
 * Base for item groups: Init once, then Randomize to choose what shows.
 */
using UnityEngine;

public abstract class RandomItems : MonoBehaviour {
   public abstract void Init (bool turnOnAll = false);
   public abstract void Randomize (); 
}
