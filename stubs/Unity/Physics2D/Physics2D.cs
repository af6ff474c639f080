// Stand-in for UnityEngine's Physics2D queries (engine not available here): ray, swept-circle and overlap tests
// with real geometry on live Box/Circle/Polygon colliders under their full transforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 centroid { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    /// <summary>
    /// Here a filter selects only by layer mask and by trigger use; Unity's ContactFilter2D can
    /// also select by depth and by contact normal angle.
    /// </summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;

        // Queries read the live transforms, so there is nothing to sync.
        public static void SyncTransforms() { }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, distance, Candidates(layerMask, queriesHitTriggers)).FirstOrDefault();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, distance, Candidates(layerMask, queriesHitTriggers)).FirstOrDefault();
        }

        public static int CircleCast(Vector2 origin, float radius, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            return Fill(Cast(origin, radius, direction, distance, Candidates(contactFilter)), results);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            return Fill(OverlapCircleAll(point, radius, layerMask), results);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return OverlapPointAll(point, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var p = new D2(point);
            return Candidates(layerMask, queriesHitTriggers).Where(c => Geometry2D.Contains(Geometry2D.ShapeOf(c), p)).ToArray();
        }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (collider == null || !collider.isLive)
            {
                return 0;
            }
            var shape = Geometry2D.ShapeOf(collider);
            return Fill(Candidates(contactFilter).Where(c => c != collider && Geometry2D.Overlap(shape, Geometry2D.ShapeOf(c))), results);
        }

        static IEnumerable<Collider2D> OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var p = new D2(point);
            return Candidates(layerMask, queriesHitTriggers).Where(c => Geometry2D.OverlapsCircle(Geometry2D.ShapeOf(c), p, radius));
        }

        static int Fill<T>(IEnumerable<T> items, T[] results)
        {
            int n = 0;
            foreach (var item in items)
            {
                if (n >= results.Length)
                {
                    break;
                }
                results[n++] = item;
            }
            return n;
        }

        // Live colliders: not destroyed, enabled, and on an object that is active in the hierarchy (FindObjectsOfType
        // gives only live objects on active GameObjects).
        static IEnumerable<Collider2D> Candidates(int layerMask, bool includeTriggers)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && (includeTriggers || !c.isTrigger))
                {
                    yield return c;
                }
            }
        }

        static IEnumerable<Collider2D> Candidates(ContactFilter2D filter)
        {
            return Candidates(filter.useLayerMask ? filter.layerMask.value : AllLayers, filter.useTriggers);
        }

        // Every collider touched by a circle (radius 0 = ray) swept along direction, one hit each, nearest first.
        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, IEnumerable<Collider2D> colliders)
        {
            var o = new D2(origin);
            var d = new D2(direction).normalized;
            double max = float.IsPositiveInfinity(distance) ? double.MaxValue : Math.Max(0, distance);
            var hits = new List<RaycastHit2D>();
            foreach (var c in colliders)
            {
                if (!Geometry2D.Cast(Geometry2D.ShapeOf(c), o, d, radius, max, out double t, out D2 point, out D2 normal, out bool startInside))
                {
                    continue;
                }
                if (startInside && !queriesStartInColliders)
                {
                    continue;
                }
                hits.Add(new RaycastHit2D
                {
                    collider = c,
                    centroid = (o + d * t).v,
                    point = point.v,
                    normal = normal.v,
                    distance = (float)t,
                    fraction = max == double.MaxValue || max == 0 ? 0f : (float)(t / max),
                });
            }
            return hits.OrderBy(h => h.distance);
        }
    }

    internal struct D2
    {
        public double x, y;
        public D2(double x, double y) { this.x = x; this.y = y; }
        public D2(Vector2 v) { x = v.x; y = v.y; }
        public static D2 operator +(D2 a, D2 b) { return new D2(a.x + b.x, a.y + b.y); }
        public static D2 operator -(D2 a, D2 b) { return new D2(a.x - b.x, a.y - b.y); }
        public static D2 operator -(D2 a) { return new D2(-a.x, -a.y); }
        public static D2 operator *(D2 a, double k) { return new D2(a.x * k, a.y * k); }
        public static double Dot(D2 a, D2 b) { return a.x * b.x + a.y * b.y; }
        public double sqrLength => x * x + y * y;
        public double length => Math.Sqrt(x * x + y * y);
        public D2 normalized { get { double l = length; return l > 0 ? new D2(x / l, y / l) : new D2(0, 0); } }
        public Vector2 v => new Vector2((float)x, (float)y);
    }

    // A collider in world space: a circle (polys == null) or polygon outlines (even-odd filled, may be concave),
    // with its bounding box.
    internal sealed class Shape2D
    {
        public D2 center;
        public double radius;
        public D2[][] polys;
        public D2 min, max;

        public bool BoxHits(D2 p, double margin)
        {
            return p.x >= min.x - margin && p.x <= max.x + margin && p.y >= min.y - margin && p.y <= max.y + margin;
        }
    }

    internal static class Geometry2D
    {
        // The last world shape of each collider, reused while its transform and shape data are unchanged.
        sealed class Cached
        {
            public Vector3 p0, px, py;
            public Vector2 offset;
            public object data;
            public Shape2D shape;
        }

        static readonly ConditionalWeakTable<Collider2D, Cached> cache = new ConditionalWeakTable<Collider2D, Cached>();

        public static Shape2D ShapeOf(Collider2D c)
        {
            // The transform is affine, so three points give the whole local-to-world map of the plane.
            var t = c.transform;
            Vector3 p0 = t.TransformPoint(new Vector3(0f, 0f, 0f)), px = t.TransformPoint(new Vector3(1f, 0f, 0f)), py = t.TransformPoint(new Vector3(0f, 1f, 0f));
            object data = c is BoxCollider2D b ? b.size : c is CircleCollider2D cc ? cc.radius : c is PolygonCollider2D pc ? pc.paths : null;
            var cached = cache.GetValue(c, _ => new Cached());
            if (cached.shape == null || !Same(cached.p0, p0) || !Same(cached.px, px) || !Same(cached.py, py) || cached.offset.x != c.offset.x || cached.offset.y != c.offset.y || !Equals(cached.data, data))
            {
                cached.p0 = p0;
                cached.px = px;
                cached.py = py;
                cached.offset = c.offset;
                cached.data = data;
                cached.shape = Build(c, p0, px, py);
            }
            return cached.shape;
        }

        static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

        static Shape2D Build(Collider2D c, Vector3 p0, Vector3 px, Vector3 py)
        {
            var t = c.transform;
            D2 o = new D2(p0.x, p0.y), ax = new D2(px.x - p0.x, px.y - p0.y), ay = new D2(py.x - p0.x, py.y - p0.y);
            D2 Map(double x, double y) { return o + ax * (x + c.offset.x) + ay * (y + c.offset.y); }

            var shape = new Shape2D();
            switch (c)
            {
                case CircleCollider2D circle:
                    Vector3 s = t.lossyScale;
                    shape.center = Map(0, 0);
                    shape.radius = circle.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                    shape.min = shape.center - new D2(shape.radius, shape.radius);
                    shape.max = shape.center + new D2(shape.radius, shape.radius);
                    return shape;
                case BoxCollider2D box:
                    double hx = box.size.x / 2.0, hy = box.size.y / 2.0;
                    shape.polys = new[] { new[] { Map(-hx, -hy), Map(hx, -hy), Map(hx, hy), Map(-hx, hy) } };
                    break;
                case PolygonCollider2D poly:
                    shape.polys = new D2[poly.paths.Length][];
                    for (int i = 0; i < poly.paths.Length; i++)
                    {
                        var path = poly.paths[i];
                        shape.polys[i] = new D2[path.Length];
                        for (int k = 0; k < path.Length; k++)
                        {
                            shape.polys[i][k] = Map(path[k].x, path[k].y);
                        }
                    }
                    break;
                default:
                    shape.polys = new D2[0][];
                    break;
            }
            shape.min = new D2(double.MaxValue, double.MaxValue);
            shape.max = new D2(double.MinValue, double.MinValue);
            foreach (var poly in shape.polys)
            {
                foreach (var p in poly)
                {
                    shape.min = new D2(Math.Min(shape.min.x, p.x), Math.Min(shape.min.y, p.y));
                    shape.max = new D2(Math.Max(shape.max.x, p.x), Math.Max(shape.max.y, p.y));
                }
            }
            return shape;
        }

        public static bool Contains(Shape2D s, D2 p)
        {
            if (!s.BoxHits(p, 0))
            {
                return false;
            }
            if (s.polys == null)
            {
                return (p - s.center).sqrLength <= s.radius * s.radius;
            }
            bool inside = false;
            foreach (var poly in s.polys)
            {
                for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                {
                    D2 a = poly[j], b = poly[i];
                    if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y))
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        static D2 ClosestOnSegment(D2 p, D2 a, D2 b)
        {
            D2 ab = b - a;
            double l2 = ab.sqrLength;
            double u = l2 > 0 ? Math.Clamp(D2.Dot(p - a, ab) / l2, 0, 1) : 0;
            return a + ab * u;
        }

        // Nearest point of the shape's outline to p, and its distance.
        static D2 ClosestOnOutline(Shape2D s, D2 p, out double dist)
        {
            if (s.polys == null)
            {
                D2 m = p - s.center;
                double l = m.length;
                dist = Math.Abs(l - s.radius);
                return s.center + (l > 0 ? m * (s.radius / l) : new D2(s.radius, 0));
            }
            double best2 = double.MaxValue;
            D2 best = p;
            foreach (var poly in s.polys)
            {
                for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                {
                    D2 q = ClosestOnSegment(p, poly[j], poly[i]);
                    double l2 = (p - q).sqrLength;
                    if (l2 < best2)
                    {
                        best2 = l2;
                        best = q;
                    }
                }
            }
            dist = Math.Sqrt(best2);
            return best;
        }

        public static bool OverlapsCircle(Shape2D s, D2 p, double r)
        {
            if (!s.BoxHits(p, r))
            {
                return false;
            }
            if (s.polys == null)
            {
                return (p - s.center).length < s.radius + r;
            }
            if (Contains(s, p))
            {
                return true;
            }
            ClosestOnOutline(s, p, out double dist);
            return dist < r;
        }

        public static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y)
            {
                return false;
            }
            if (a.polys == null)
            {
                return OverlapsCircle(b, a.center, a.radius);
            }
            if (b.polys == null)
            {
                return OverlapsCircle(a, b.center, b.radius);
            }
            if (a.polys.Any(poly => poly.Any(p => Contains(b, p))) || b.polys.Any(poly => poly.Any(p => Contains(a, p))))
            {
                return true;
            }
            foreach (var pa in a.polys)
            {
                for (int i = 0, j = pa.Length - 1; i < pa.Length; j = i++)
                {
                    foreach (var pb in b.polys)
                    {
                        for (int k = 0, l = pb.Length - 1; k < pb.Length; l = k++)
                        {
                            if (SegmentsCross(pa[j], pa[i], pb[l], pb[k]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        static double Cross(D2 o, D2 a, D2 b) { return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x); }

        static bool SegmentsCross(D2 p1, D2 p2, D2 q1, D2 q2)
        {
            double d1 = Cross(q1, q2, p1), d2 = Cross(q1, q2, p2), d3 = Cross(p1, p2, q1), d4 = Cross(p1, p2, q2);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        // Slab test: can the swept circle reach the shape's bounding box within maxDist?
        static bool SweepHitsBox(Shape2D s, D2 o, D2 d, double r, double maxDist)
        {
            double t0 = 0, t1 = maxDist;
            for (int k = 0; k < 2; k++)
            {
                double oo = k == 0 ? o.x : o.y, dd = k == 0 ? d.x : d.y;
                double lo = (k == 0 ? s.min.x : s.min.y) - r, hi = (k == 0 ? s.max.x : s.max.y) + r;
                if (Math.Abs(dd) < 1e-12)
                {
                    if (oo < lo || oo > hi)
                    {
                        return false;
                    }
                    continue;
                }
                double ta = (lo - oo) / dd, tb = (hi - oo) / dd;
                t0 = Math.Max(t0, Math.Min(ta, tb));
                t1 = Math.Min(t1, Math.Max(ta, tb));
            }
            return t0 <= t1;
        }

        // First t >= 0 at which the circle |x - (o + d t)| <= r reaches the point c (ray vs circle of radius r around c).
        static bool HitDisc(D2 o, D2 d, D2 c, double r, out double t)
        {
            D2 m = o - c;
            double b = D2.Dot(m, d), disc = b * b - (m.sqrLength - r * r);
            t = disc >= 0 ? -b - Math.Sqrt(disc) : -1;
            return t >= 0;
        }

        // Earliest contact of a circle of radius r swept from o along the unit vector d, up to maxDist.
        // A cast that starts overlapping hits at distance 0 with the normal against the direction.
        public static bool Cast(Shape2D s, D2 o, D2 d, double r, double maxDist, out double t, out D2 point, out D2 normal, out bool startInside)
        {
            t = 0;
            point = o;
            normal = -d;
            startInside = false;
            if (!SweepHitsBox(s, o, d, r, maxDist))
            {
                return false;
            }
            startInside = s.polys == null ? (o - s.center).length < s.radius + r : Contains(s, o);
            if (!startInside && s.polys != null && r > 0)
            {
                D2 q = ClosestOnOutline(s, o, out double dist);
                if (dist < r)
                {
                    startInside = true;
                    point = q;
                }
            }
            if (startInside)
            {
                if (s.polys == null && r > 0)
                {
                    point = ClosestOnOutline(s, o, out _);
                }
                return true;
            }

            if (s.polys == null)
            {
                if (!HitDisc(o, d, s.center, s.radius + r, out t) || t > maxDist)
                {
                    return false;
                }
                normal = (o + d * t - s.center).normalized;
                point = s.center + normal * s.radius;
                return true;
            }

            double best = double.MaxValue;
            foreach (var poly in s.polys)
            {
                for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                {
                    CastEdge(poly[j], poly[i], o, d, r, ref best, ref point, ref normal);
                }
            }
            t = best;
            return best < double.MaxValue && best <= maxDist;
        }

        // Updates best with the swept circle's first contact with segment ab (its flat side or its corner a).
        static void CastEdge(D2 a, D2 b, D2 o, D2 d, double r, ref double best, ref D2 point, ref D2 normal)
        {
            D2 e = b - a;
            double len = e.length;
            if (len > 0)
            {
                // The centre meets the edge's flat side when it reaches the line offset by r on the side it comes from.
                D2 n = new D2(-e.y / len, e.x / len);
                double sd0 = D2.Dot(o - a, n), dn = D2.Dot(d, n), side = sd0 >= 0 ? 1 : -1;
                if (side * dn < 0)
                {
                    double tt = (side * r - sd0) / dn;
                    double u = D2.Dot(o + d * tt - a, e) / (len * len);
                    if (tt >= 0 && tt < best && u >= 0 && u <= 1)
                    {
                        best = tt;
                        point = a + e * u;
                        normal = n * side;
                    }
                }
            }
            if (r > 0 && HitDisc(o, d, a, r, out double tv) && tv < best)
            {
                // Corner contact.
                best = tv;
                point = a;
                normal = (o + d * tv - a).normalized;
            }
        }
    }
}
