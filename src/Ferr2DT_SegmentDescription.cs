/*
 * Serializable settings for one terrain segment: the edge direction it applies to, depth and
 * height offsets, and the texture rectangles for its caps and body.
 */
using UnityEngine;
using System;

//Describes a segment:
[System.Serializable]
public class Ferr2DT_SegmentDescription
{
  public Ferr2DT_TerrainDirection applyTo;
  public float zOffset;
  public float yOffset;

  public Rect leftCap;
  public Rect innerLeftCap;
  public Rect rightCap;
  public Rect innerRightCap;
  public Rect[] body;

  public float capOffset;

  public Ferr2DT_SegmentDescription()
  {
    // Defaults to one 50 by 50 body rectangle at the origin, applied to top edges.
    body = new Rect[] { new Rect(0, 0, 50, 50) };
    applyTo = Ferr2DT_TerrainDirection.Top;
  }
}
