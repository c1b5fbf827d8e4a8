/*
 * Holds a color, text, line offset and width; no behaviour.
 */
using UnityEngine;

public class ChunkOrganizer : MonoBehaviour
{
    public Color color = Color.red;

    public string text = "default text";

    public Vector3 lineOffset = Vector3.zero;

    public float lineWidth = 1000;
}
