// Stand-in for iTween's path helpers (private in the stock library, public in the game's copy): Catmull-Rom paths.
using System;
using UnityEngine;

public static class iTween
{
    // The path with one control point added at each end: the mirror of the neighbour, or for a closed path
    // (first point == last) the point on the other side of the seam.
    public static Vector3[] PreparePath(Vector3[] path)
    {
        if (path == null || path.Length == 0) return new Vector3[0];
        int n = path.Length;
        var pts = new Vector3[n + 2];
        Array.Copy(path, 0, pts, 1, n);
        bool closed = n > 2 && path[0] == path[n - 1];
        pts[0] = closed ? path[n - 2] : n > 1 ? 2f * path[0] - path[1] : path[0];
        pts[n + 1] = closed ? path[1] : n > 1 ? 2f * path[n - 1] - path[n - 2] : path[n - 1];
        return pts;
    }

    public static Vector3[] PreparePath(Transform[] path)
    {
        if (path == null) return new Vector3[0];
        var points = new Vector3[path.Length];
        for (int i = 0; i < path.Length; i++) points[i] = path[i].position;
        return PreparePath(points);
    }

    // The point at t (0 = first real point, 1 = last) of the Catmull-Rom curve through a prepared path.
    public static Vector3 Interp(Vector3[] pts, float t)
    {
        if (pts == null || pts.Length == 0) return Vector3.zero;
        int sections = pts.Length - 3;
        if (sections < 1) return pts[Math.Min(1, pts.Length - 1)];
        int i = Mathf.Clamp(Mathf.FloorToInt(t * sections), 0, sections - 1);
        float u = t * sections - i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }
}
