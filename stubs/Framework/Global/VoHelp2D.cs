// Stand-in for the studio framework's 2D geometry helpers (framework not available here). Angles are in degrees,
// counter-clockwise from +x, in (-180, 180]. Offsetting and clipping go through ClipperLib. Global namespace: the game
// uses it under both Galnefen and Vodeo.
using System.Collections.Generic;
using ClipperLib;
using UnityEngine;

public static class VoHelp2D
{
    // Neighbour directions, clockwise from up; LeaveOverlap takes the first one that is clear.
    public static readonly Vector2Int[] surroundDirs =
    {
        new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(1, 0), new Vector2Int(1, -1),
        new Vector2Int(0, -1), new Vector2Int(-1, -1), new Vector2Int(-1, 0), new Vector2Int(-1, 1)
    };

    private const double clipperScale = 1000.0;

    public static float GetAngle(Vector2 dir)
    {
        return Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
    }

    // The angle of the direction from b to a.
    public static float GetAngleDiff(Vector2 a, Vector2 b)
    {
        return GetAngle(a - b);
    }

    public static Vector2 GetVector(float angle, float length = 1f)
    {
        float rad = angle * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * length;
    }

    public static Quaternion GetQuaternion(float angle)
    {
        return Quaternion.Euler(0f, 0f, angle);
    }

    public static Vector3 GetRandomDir()
    {
        return GetVector(Random.Range(0f, 360f));
    }

    public static bool IsPointInCircle(Vector2 point, Vector2 center, float radius)
    {
        return (point - center).sqrMagnitude <= radius * radius;
    }

    // Even-odd rule, so concave outlines work.
    public static bool IsPointInPolygon(Vector2 point, IList<Vector2> polygon)
    {
        bool inside = false;
        for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
        {
            Vector2 a = polygon[i];
            Vector2 b = polygon[j];
            if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    // Where segment a1-a2 crosses segment b1-b2; null when they do not meet or are parallel.
    public static Vector2? GetLineIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
    {
        Vector2 r = a2 - a1;
        Vector2 s = b2 - b1;
        float denom = r.x * s.y - r.y * s.x;
        if (Mathf.Approximately(denom, 0f))
        {
            return null;
        }
        Vector2 d = b1 - a1;
        float t = (d.x * s.y - d.y * s.x) / denom;
        float u = (d.x * r.y - d.y * r.x) / denom;
        if (t < 0f || t > 1f || u < 0f || u > 1f)
        {
            return null;
        }
        return a1 + r * t;
    }

    public static float GetArea(IList<Vector2> polygon)
    {
        return Mathf.Abs(SignedArea(polygon));
    }

    // The area centroid; the mean of the points when the area is zero.
    public static Vector2 GetCenter(IList<Vector2> polygon)
    {
        float area = SignedArea(polygon);
        Vector2 sum = Vector2.zero;
        if (Mathf.Approximately(area, 0f))
        {
            foreach (Vector2 p in polygon)
            {
                sum += p;
            }
            return polygon.Count > 0 ? sum / polygon.Count : Vector2.zero;
        }
        for (int i = 0; i < polygon.Count; i++)
        {
            Vector2 a = polygon[i];
            Vector2 b = polygon[(i + 1) % polygon.Count];
            float cross = a.x * b.y - b.x * a.y;
            sum += (a + b) * cross;
        }
        return sum / (6f * area);
    }

    // Grows (delta > 0) or shrinks the outline; the largest resulting piece, or null when nothing is left.
    public static List<Vector2> ExpandShape(List<Vector2> shape, float delta, float arcTolerance, JoinType joinType, EndType endType)
    {
        double scaledDelta = delta * clipperScale;
        double tolerance = System.Math.Min(arcTolerance * clipperScale, System.Math.Abs(scaledDelta) * 0.25);
        ClipperOffset offset = new ClipperOffset(2.0, tolerance);
        offset.AddPath(ToClipper(shape), joinType, endType);
        List<List<IntPoint>> solution = new List<List<IntPoint>>();
        offset.Execute(ref solution, scaledDelta);
        return Largest(solution);
    }

    // The overlap of two outlines (its largest piece), or null when they do not overlap.
    public static List<Vector2> ClipShapeIntersect(List<Vector2> shape, List<Vector2> clip)
    {
        Clipper clipper = new Clipper();
        clipper.AddPath(ToClipper(shape), PolyType.ptSubject, true);
        clipper.AddPath(ToClipper(clip), PolyType.ptClip, true);
        List<List<IntPoint>> solution = new List<List<IntPoint>>();
        clipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftNonZero);
        return Largest(solution);
    }

    private static float SignedArea(IList<Vector2> polygon)
    {
        float sum = 0f;
        for (int i = 0; i < polygon.Count; i++)
        {
            Vector2 a = polygon[i];
            Vector2 b = polygon[(i + 1) % polygon.Count];
            sum += a.x * b.y - b.x * a.y;
        }
        return sum * 0.5f;
    }

    private static List<IntPoint> ToClipper(List<Vector2> shape)
    {
        List<IntPoint> path = new List<IntPoint>(shape.Count);
        foreach (Vector2 p in shape)
        {
            path.Add(new IntPoint(System.Math.Round(p.x * clipperScale), System.Math.Round(p.y * clipperScale)));
        }
        return path;
    }

    private static List<Vector2> Largest(List<List<IntPoint>> paths)
    {
        List<Vector2> best = null;
        float bestArea = 0f;
        foreach (List<IntPoint> path in paths)
        {
            List<Vector2> shape = new List<Vector2>(path.Count);
            foreach (IntPoint p in path)
            {
                shape.Add(new Vector2((float)(p.X / clipperScale), (float)(p.Y / clipperScale)));
            }
            float area = GetArea(shape);
            if (shape.Count >= 3 && area > bestArea)
            {
                best = shape;
                bestArea = area;
            }
        }
        return best;
    }
}
