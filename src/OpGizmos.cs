/*
 * Declares settings for drawing gizmo lines: sample lists for difficulty and the gold, obstacle,
 * normal and environment chunk values, a toggle for each line, a height, a difficulty scale and a
 * frame wait count.
 */
using UnityEngine;
using System.Collections.Generic;
public class OpGizmos : MonoBehaviour {
    private List<float> difficulty;
    private List<float> gold;
    private List<float> obstacle;
    private List<float> normal;
    private List<float> environment;
    private int fixedUpdateCount;
    public int waitForFrames = 30;
    public float height = 10f;
    [Header("lines")]
    public bool difficultyLine = true;
    public float difficultyScale = 10;
    public bool goldLine = true;
    public bool obstacleLine = true;
    public bool normalLine = true;
    public bool environmentLine = true;
    public bool endOfAnimation = true;

    private float animationLength = float.MaxValue;
}
