/*
 * Holds an empty and a highlight sprite renderer for one slot.
 */
using UnityEngine;

public class CharacterSelectPlace : MonoBehaviour
{
    public SpriteRenderer empty;

    public SpriteRenderer highlight;
}
