// Stand-in for the A* Pathfinding Project: AstarMath (cubic Bezier) and Pathfinding.Util.ListPool<T> (lists for path smoothing).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public static class AstarMath
    {
        // The cubic Bezier curve through p0 and p3 with control points p1 and p2, at t in [0, 1].
        public static Vector3 CubicBezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            float u = 1f - t;
            return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
        }
    }
}

namespace Pathfinding.Util
{
    // The game only claims lists and never releases them, so there is nothing to reuse: every claim is a new list.
    public static class ListPool<T>
    {
        public static List<T> Claim() => new List<T>();
    }
}
