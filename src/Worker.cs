/*
 * Only exposes a Transform field, characterContainer, for assignment in the editor.
 */
using UnityEngine;

public class Worker : MonoBehaviour {

    public Transform characterContainer;

}
