/*
 * Evaluates a uniform Catmull-Rom curve over its own copy of the points. The first and last points
 * only shape the tangents, so at least four points are needed.
 */
using System;
using UnityEngine;

namespace ZENVEFEN
{
  public class CR_Spline
  {
    public Vector3[] pts;

    public CR_Spline(params Vector3[] pts)
    {
      this.pts = new Vector3[pts.Length];
      Array.Copy(pts, this.pts, pts.Length);
    }

    /// <summary>
    /// t runs from 0 to 1 over pts.Length - 3 sections. With 6 points, t=0.5 gives section 1 with
    /// u=0.5, midway from pts[2] to pts[3]; t=1 clamps to section 2 with u=1 and returns pts[4].
    /// </summary>
    public Vector3 Interp(float t)
    {
      int numSections = pts.Length - 3;
      int currentPoint = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
      float u = t * numSections - currentPoint;
      Vector3 a = pts[currentPoint];
      Vector3 b = pts[currentPoint + 1];
      Vector3 c = pts[currentPoint + 2];
      Vector3 d = pts[currentPoint + 3];
      return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    public int GetCurrentPoint(float t)
    {
      int numSections = pts.Length - 3;
      return Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
    }

    /// <summary>
    /// Wraps the points as [pts[n-2], all pts, pts[1]]; the curve then closes smoothly when the
    /// first and last points coincide.
    /// </summary>
    public void ClosePath()
    {
      Vector3[] closedPts = new Vector3[pts.Length + 2];
      Array.Copy(pts, 0, closedPts, 1, pts.Length);
      closedPts[0] = pts[pts.Length - 2];
      closedPts[closedPts.Length - 1] = pts[1];
      pts = closedPts;
    }
  }
}
