// Stand-in for the ClipperLib polygon library (not available here): its Clipper/ClipperOffset API, handing the work to the Clipper2 NuGet package.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor
    }

    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative
    }

    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    }

    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    }

    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long X, long Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        public static bool operator ==(IntPoint a, IntPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(IntPoint a, IntPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is IntPoint p && p == this;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() * 31 + Y.GetHashCode();
        }
    }

    internal static class Clipper2Bridge
    {
        internal static C2.Path64 ToPath64(List<IntPoint> path)
        {
            C2.Path64 result = new C2.Path64(path.Count);
            foreach (IntPoint p in path)
            {
                result.Add(new C2.Point64(p.X, p.Y));
            }
            return result;
        }

        internal static C2.Paths64 ToPaths64(List<List<IntPoint>> paths)
        {
            C2.Paths64 result = new C2.Paths64(paths.Count);
            foreach (List<IntPoint> path in paths)
            {
                result.Add(ToPath64(path));
            }
            return result;
        }

        internal static void Fill(List<List<IntPoint>> target, C2.Paths64 source)
        {
            target.Clear();
            foreach (C2.Path64 path in source)
            {
                List<IntPoint> p = new List<IntPoint>(path.Count);
                foreach (C2.Point64 pt in path)
                {
                    p.Add(new IntPoint(pt.X, pt.Y));
                }
                target.Add(p);
            }
        }

        internal static C2.FillRule Fill(PolyFillType t)
        {
            return (C2.FillRule)t;
        }

        internal static C2.JoinType Join(JoinType t)
        {
            return t == JoinType.jtRound ? C2.JoinType.Round : t == JoinType.jtMiter ? C2.JoinType.Miter : C2.JoinType.Square;
        }

        internal static C2.EndType End(EndType t)
        {
            switch (t)
            {
                case EndType.etClosedPolygon: return C2.EndType.Polygon;
                case EndType.etClosedLine: return C2.EndType.Joined;
                case EndType.etOpenButt: return C2.EndType.Butt;
                case EndType.etOpenSquare: return C2.EndType.Square;
                default: return C2.EndType.Round;
            }
        }
    }

    public class Clipper
    {
        private readonly C2.Clipper64 clipper = new C2.Clipper64();

        public bool AddPath(List<IntPoint> pg, PolyType polyType, bool Closed)
        {
            C2.Paths64 paths = new C2.Paths64 { Clipper2Bridge.ToPath64(pg) };
            // Open paths go in as open subjects whatever polyType says; real ClipperLib throws a
            // ClipperException for an open path given as a clip.
            if (!Closed)
            {
                clipper.AddOpenSubject(paths);
            }
            else if (polyType == PolyType.ptSubject)
            {
                clipper.AddSubject(paths);
            }
            else
            {
                clipper.AddClip(paths);
            }
            // Here the path is added before this check, and the count includes repeated points;
            // real ClipperLib first drops repeated end points, and a closed path left with under
            // three points or an open one with under two is not added and gives false.
            return pg.Count > (Closed ? 2 : 1);
        }

        public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
        {
            bool any = false;
            foreach (List<IntPoint> pg in ppg)
            {
                any |= AddPath(pg, polyType, closed);
            }
            return any;
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType FillType = PolyFillType.pftEvenOdd)
        {
            return Execute(clipType, solution, FillType, FillType);
        }

        // Clipper2 has one fill rule for both sets; the subject's is used.
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            C2.Paths64 result = new C2.Paths64();
            bool ok = clipper.Execute((C2.ClipType)((int)clipType + 1), Clipper2Bridge.Fill(subjFillType), result);
            Clipper2Bridge.Fill(solution, result);
            return ok;
        }

        public void Clear()
        {
            clipper.Clear();
        }
    }

    public class ClipperOffset
    {
        private readonly C2.ClipperOffset offset;

        public double ArcTolerance { get; set; }
        public double MiterLimit { get; set; }

        public ClipperOffset(double miterLimit = 2.0, double arcTolerance = 0.25)
        {
            MiterLimit = miterLimit;
            ArcTolerance = arcTolerance;
            offset = new C2.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            offset.AddPath(Clipper2Bridge.ToPath64(path), Clipper2Bridge.Join(joinType), Clipper2Bridge.End(endType));
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            offset.AddPaths(Clipper2Bridge.ToPaths64(paths), Clipper2Bridge.Join(joinType), Clipper2Bridge.End(endType));
        }

        // Non-positive arc tolerance means ClipperLib's default of 0.25 units.
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            offset.MiterLimit = MiterLimit;
            offset.ArcTolerance = ArcTolerance > 0 ? ArcTolerance : 0.25;
            C2.Paths64 result = new C2.Paths64();
            offset.Execute(delta, result);
            // A null list gets a new one here; real ClipperLib clears the list it is given and so
            // fails on null.
            solution ??= new List<List<IntPoint>>();
            Clipper2Bridge.Fill(solution, result);
        }

        public void Clear()
        {
            offset.Clear();
        }
    }
}
