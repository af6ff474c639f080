/*
 * Builds a Penrose P3 tiling of thin and thick rhombi inside the generator's soft outline, and
 * returns each rhombus as four corners. The work happens in an internal space where every side is
 * kSideLength long, and resultScale converts between that space and the outline's.
 * GenerateOutlines places a random starter rhombus at the origin. It then keeps taking a pending
 * corner and attaching rhombi along its boundary edges until the shapes around it close. AddShape
 * rejects any rhombus with an edge pointing into the arc a corner has ruled out. Corners are
 * shared through cornerDict by rounded position, and each Corner tracks two boundary edges. If a
 * corner cannot be closed, the whole tiling is discarded and retried, up to 50 times.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_PenroseP3 : ScalePattern
    {
        /// <summary>
        /// All geometry is built with sides of this length, and resultScale maps it to the
        /// generator's p3SideScale. With a p3SideScale of 20, an internal corner at (100, 0) is
        /// returned as (20, 0).
        /// </summary>
        const float kSideLength = 100f;
        [Range(0f, 20f)]
        public int showCorner;
        [Range(-180f, 180f)]
        public float testAngle;
        Vector2 origin;
        List<Vector2> outline;
        float sideScale;
        /// <summary>
        /// Cap on corners handled in one attempt of GenerateOutlines.
        /// </summary>
        const int kMaxCornerSteps = 10000;

        float resultScale
        {
            get
            {
                return sideScale / kSideLength;
            }
        }

        /// <summary>
        /// Describes a rhombus by the id of each side and the turn taken after walking that side;
        /// AddShape walks the sides in index order.
        /// </summary>
        public class ShapeDef
        {
            public SideId[] ids { get; private set; }
            public float[] angles { get; private set; }

            public ShapeDef(SideId[] ids, float[] angles)
            {
                this.ids = ids;
                this.angles = angles;
            }
        }

        /// <summary>
        /// Working state for one attempt; GenerateOutlines replaces all three at the start of each
        /// retry.
        /// </summary>
        List<Shape> shapes = new List<Shape>();
        Dictionary<Tuple<float, float>, Corner> cornerDict = new Dictionary<Tuple<float, float>, Corner>();
        List<Corner> pendingCorners = new List<Corner>();

        /// <summary>
        /// A vertex shared by every shape that touches it. Lines arrive in pairs, one pair per
        /// accepted shape. pendingLine1 and pendingLine2 hold the two outermost edges around the
        /// corner, and the corner is solved once a single pair meets both of them.
        /// </summary>
        class Corner
        {
            public Vector2 position { get; private set; }
            public bool isSolved { get; private set; }
            public Line pendingLine1 { get; private set; }
            public Line pendingLine2 { get; private set; }
            public List<Line> lines { get; private set; }
            public bool hasLines { get { return lines.Count > 0; } }

            /// <summary>
            /// True after the first line of a pair, so the next AddLine call pairs with the last
            /// line in lines.
            /// </summary>
            bool waitingForPair;

            public Corner(Vector2 position)
            {
                this.position = position;
                lines = new List<Line>();
                isSolved = false;
            }

            public void AddLine(Line newLine)
            {
                if (isSolved)
                {
                    Debug.LogError($"Adding {newLine} to solved corner {this}");
                }
                if (waitingForPair == false)
                {
                    waitingForPair = true;
                }
                else
                {
                    Line other = lines[lines.Count - 1];

                    // The first pair simply becomes the two boundary edges.
                    if (pendingLine1 == null && pendingLine2 == null)
                    {
                        pendingLine1 = other;
                        pendingLine2 = newLine;
                    }
                    else
                    {
                        // A later pair shares an edge with a boundary, so that boundary moves on
                        // to the pair's other edge. For example, with boundaries X and Y and a new
                        // pair of Y' (same corners as Y) and Z, pendingLine2 becomes Z.
                        if (pendingLine1.DoesMatch(newLine))
                        {
                            pendingLine1 = other;
                        }
                        else if (pendingLine1.DoesMatch(other))
                        {
                            pendingLine1 = newLine;
                        }

                        if (pendingLine2.DoesMatch(newLine))
                        {
                            pendingLine2 = other;
                        }
                        else if (pendingLine2.DoesMatch(other))
                        {
                            pendingLine2 = newLine;
                        }

                        // Both boundaries were matched crosswise, which means the new shape's two
                        // edges lie on both boundaries and the ring of shapes around the corner is
                        // closed.
                        if (pendingLine1 == newLine && pendingLine2 == other)
                        {
                            isSolved = true;
                        }
                        else if (pendingLine1 == other && pendingLine2 == newLine)
                        {
                            isSolved = true;
                        }
                    }

                    waitingForPair = false;
                }
                lines.Add(newLine);
            }

            /// <summary>
            /// A solved corner accepts no more edges, and a corner without both boundaries accepts
            /// any direction. Otherwise, after rounding to whole degrees, a direction strictly
            /// between pendingLine2 and pendingLine1 is rejected (pendingLine1 is lifted by 360
            /// when it is smaller), while directions along either boundary pass. Example:
            /// pendingLine1 at -72° and pendingLine2 at 0° give the span 0 to 288, so 90 is
            /// rejected, while -36 is accepted because 324 also lies outside the span.
            /// </summary>
            public bool IsValidNewAngle(float angle)
            {
                if (isSolved)
                {
                    return false;
                }

                if (pendingLine1 == null || pendingLine2 == null)
                {
                    return true;
                }

                int newAngle = Mathf.RoundToInt(angle);
                int pending1Angle = Mathf.RoundToInt(pendingLine1.GetRelativeAngle(this));
                int pending2Angle = Mathf.RoundToInt(pendingLine2.GetRelativeAngle(this));
                if (pending1Angle < pending2Angle)
                {
                    pending1Angle += 360;
                }

                if (newAngle > pending2Angle && newAngle < pending1Angle)
                {
                    return false;
                }

                // Hack for negatives
                newAngle += 360;
                if (newAngle > pending2Angle && newAngle < pending1Angle)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Measures the arc from pendingLine1 up to pendingLine2, wrapping by 360: pendingLine1
            /// at 300° and pendingLine2 at 20° give 80°, which counts as acute. Both pending lines
            /// must be set, as they are once any shape has been added to the corner.
            /// </summary>
            public bool IsAcute()
            {
                float angle1 = pendingLine1.GetRelativeAngle(this);
                float angle2 = pendingLine2.GetRelativeAngle(this);
                if (angle2 < angle1)
                {
                    angle2 += 360f;
                }

                return angle2 - angle1 < 90f;
            }

            public void DrawGizmos(Transform transform)
            {
                // Blue for solved corners, yellow for those still open.
                Gizmos.color = isSolved ? Color.blue : Color.yellow;
                Gizmos.DrawWireSphere(transform.TransformPoint(position), 10f);

                if (isSolved == false)
                {
                    if (pendingLine1 != null && pendingLine2 != null)
                    {
                        Gizmos.color = Color.white;
                        Gizmos.color = Color.black;
                    }

                }
            }

            public override string ToString()
            {
                return $"({Mathf.RoundToInt(position.x)}, {Mathf.RoundToInt(position.y)} / {GetHashCode()})";
            }

            /// <summary>
            /// The hash follows the rounded key, so corners at nearly the same spot hash alike;
            /// equality is still by reference.
            /// </summary>
            public override int GetHashCode()
            {
                return GetKey(position).GetHashCode();
            }

            /// <summary>
            /// Positions are rounded to thousandths for the key, so small float differences map
            /// corners to the same key. The key itself is compared, so a hash collision does not.
            /// </summary>
            public static Tuple<float, float> GetKey(Vector2 position)
            {
                return Tuple.Create(Mathf.RoundToInt(position.x * 1000) + 1073741824f, Mathf.RoundToInt(position.y * 1000) + 1073741824f);
            }
        }

        /// <summary>
        /// One side of one shape, running from cornerA to cornerB. Two neighbouring shapes each own
        /// a separate Line over the same corners, which DoesMatch detects in either direction.
        /// </summary>
        class Line
        {
            public SideId id;
            public Corner cornerA;
            public Corner cornerB;
            public Shape shape;
            public float angle { get { return VoHelp2D.GetAngle(cornerB.position - cornerA.position); } }

            public bool DoesMatch(Line otherLine)
            {
                return (cornerA == otherLine.cornerA && cornerB == otherLine.cornerB) ||
                       (cornerA == otherLine.cornerB && cornerB == otherLine.cornerA);
            }

            /// <summary>
            /// Gets the angle of any corner part of the line
            /// </summary>
            public float GetRelativeAngle(Corner corner)
            {
                if (corner == cornerA)
                {
                    return angle;
                }
                else if (corner == cornerB)
                {
                    // Seen from cornerB the line points the other way, so 180° is added and the
                    // result wrapped.
                    return VoHelp.WrapAngle(angle + 180f);
                }
                // A corner that is not on the line logs an error and falls back to 0°.
                Debug.LogError($"Corner {corner} is not part of line {this}");
                return 0f;
            }

            public override string ToString()
            {
                return $"Line[{cornerA}<->{cornerB} {angle}°]";
            }

            public void DrawGizmos(Transform transform, Vector2 shapeCenter)
            {
                // Indexed by SideId: None draws black, the A ids shades of red and the B ids
                // shades of green; a Lerp weight of 0 leaves plain red or green.
                Color[] colors = new Color[] {
                    Color.black,
                    Color.Lerp(Color.red, Color.white, 0.75f),
                    Color.Lerp(Color.red, Color.black, 0f),
                    Color.Lerp(Color.green, Color.white, 0.75f),
                    Color.Lerp(Color.green, Color.black, 0f)
                };
                Gizmos.color = colors[(int)id];
                // Both ends are pulled 5% toward the shape's centre, so the two Lines on a shared
                // edge are drawn apart.
                Gizmos.DrawLine(
                    transform.TransformPoint(Vector2.Lerp(cornerA.position, shapeCenter, 0.05f)),
                    transform.TransformPoint(Vector2.Lerp(cornerB.position, shapeCenter, 0.05f)));
            }
        }

        /// <summary>
        /// A rhombus placed by AddShape, with its lines stored in ShapeDef side order.
        /// </summary>
        class Shape
        {
            public Vector2 position;
            public float angle;
            public Line[] lines;
            public Shape[] attachedShapes;

            public Shape(int numSides, Vector2 position, float angle)
            {
                this.position = position;
                this.angle = angle;
                this.lines = new Line[numSides];
                this.attachedShapes = new Shape[numSides];
            }

            public void DrawGizmos(Transform transform)
            {
                // Each corner is counted twice, once for each of its two lines, so the result is
                // still the plain average of the four corners.
                Vector2 avgPos = Vector2.zero;
                float avgCount = 0;
                foreach (Line line in lines)
                {
                    avgPos += line.cornerA.position;
                    avgPos += line.cornerB.position;
                    avgCount += 2;
                }
                avgPos /= avgCount;
                foreach (Line line in lines)
                {
                    line.DrawGizmos(transform, avgPos);
                }
            }

            /// <summary>
            /// Each line's start corner, in side order, is one vertex of the outline, and scale
            /// converts internal positions back to generator space.
            /// </summary>
            public List<Vector2> GetOutline(float scale)
            {
                List<Vector2> result = new List<Vector2>();
                foreach (Line line in lines)
                {
                    result.Add(line.cornerA.position * scale);
                }

                return result;
            }
        }

        /// <summary>
        /// Edge labels for the matching rule: a Male side pairs only with the Female side of the
        /// same letter, and None pairs with nothing.
        /// </summary>
        public enum SideId
        {
            None,
            A_Male,
            A_Female,
            B_Male,
            B_Female
        }

        /// <summary>
        /// Prefers the first pending corner that already has lines and whose arc, as measured by
        /// IsAcute, is under 90°. Otherwise it falls back to the first corner in the list, which
        /// may have no lines. The list must not be empty, which the caller's loop condition
        /// ensures.
        /// </summary>
        Corner GetNextPendingCorner()
        {
            foreach (Corner corner in pendingCorners)
            {
                if (corner.hasLines == false || corner.IsAcute() == false)
                {
                    continue;
                }

                return corner;
            }

            return pendingCorners[0];
        }

        /// <summary>
        /// Walks four sides of length kSideLength, turning by the def's angles, and reuses existing
        /// corners that share a key. startIndex rotates which side comes first.
        /// </summary>
        Shape AddShape(Vector2 position, float angle, ShapeDef shapeDef, int startIndex = 0)
        {
            Shape shape = new Shape(4, position, angle);

            Vector2 pos = position;
            float sideAngle = angle;

            Corner[] corners = new Corner[4];

            for (int i = 0; i < 4; ++i)
            {
                int actualIndex = VoHelp.Wrap(i + startIndex, 0, 4);

                var cornerKey = Corner.GetKey(pos);


                Corner corner;
                // Corners are registered here before the validity check below, so a rejected shape
                // can leave corners behind; GenerateOutlines drops those that never gain lines.
                // Only new corners inside the outline are queued, which keeps the fill within the
                // outline.
                if (cornerDict.ContainsKey(cornerKey) == false)
                {
                    corner = new Corner(pos);
                    cornerDict[cornerKey] = corner;

                    if (IsContained(pos))
                    {
                        pendingCorners.Add(corner);
                    }
                }
                else
                {
                    corner = cornerDict[cornerKey];
                }
                // Stored at the def index rather than the loop index, so corners[k] is the start
                // of side k whatever startIndex is.
                corners[actualIndex] = corner;
                pos += VoHelp2D.GetVector(sideAngle, kSideLength);
                // Turns after each side. With def1's turns of 36°, 144°, 36° and 144°, the total
                // is 360° and the walk closes after four equal sides.
                sideAngle += shapeDef.angles[actualIndex];
            }

            // Every edge is checked at both ends before anything is added, so a rejected shape
            // changes no corner's lines.
            bool isValid = true;
            for (int i = 0; i < 4; ++i)
            {
                int actualIndex = VoHelp.Wrap(i + startIndex, 0, 4);
                Line line = new Line();
                line.shape = shape;
                line.id = shapeDef.ids[actualIndex];
                line.cornerA = corners[actualIndex];
                line.cornerB = corners[VoHelp.Wrap(actualIndex + 1, 0, 4)];


                if (line.cornerA.IsValidNewAngle(line.GetRelativeAngle(line.cornerA)) == false)
                {
                    isValid = false;
                }
                else if (line.cornerB.IsValidNewAngle(line.GetRelativeAngle(line.cornerB)) == false)
                {
                    isValid = false;
                }

                shape.lines[actualIndex] = line;
            }

            if (isValid)
            {
                // All cornerB additions run before any cornerA addition, so each corner first
                // receives the side that ends at it and then the side that starts at it. Its first
                // pair therefore sets pendingLine1 to the ending side and pendingLine2 to the
                // starting side, the order that IsValidNewAngle and IsAcute read.
                for (int i = 0; i < 4; ++i)
                {
                    int actualIndex = VoHelp.Wrap(i + startIndex, 0, 4);
                    Line line = shape.lines[actualIndex];
                    line.cornerB.AddLine(line);
                }
                for (int i = 0; i < 4; ++i)
                {
                    int actualIndex = VoHelp.Wrap(i + startIndex, 0, 4);
                    Line line = shape.lines[actualIndex];
                    line.cornerA.AddLine(line);
                }
                return shape;
            }


            return null;
        }

        /// <summary>
        /// The new shape starts at the line's cornerB, heading back toward cornerA, so its first
        /// side lies on the same edge, and that side is the one whose id matches. For an A_Male
        /// line, def1 starts at its index 1 and def2 at its index 0. Both defs hold all four
        /// non-None ids, so startOffset stays -1 only for a None line.
        /// </summary>
        Shape AddShape(Line attachToLine, ShapeDef shapeDef)
        {
            SideId matchingSide = GetMatchingSide(attachToLine.id);
            int startOffset = -1;
            for (int i = 0; i < shapeDef.ids.Length; ++i)
            {
                if (shapeDef.ids[i] == matchingSide)
                {
                    startOffset = i;
                    break;
                }
            }

            return AddShape(attachToLine.cornerB.position, attachToLine.GetRelativeAngle(attachToLine.cornerB), shapeDef, startOffset);
        }

        void SolveCorner(Corner corner, ShapeDef shapeDef)
        {
            SolveCorner(corner, new ShapeDef[] { shapeDef });
        }

        /// <summary>
        /// Keeps attaching shapes to the corner's pendingLine1 until the corner is solved, no shape
        /// can be placed, or 20 shapes have been added; the caller reads isSolved to tell whether
        /// it worked.
        /// </summary>
        void SolveCorner(Corner corner, ShapeDef[] optionsList)
        {

            int count = 0;
            while (corner.isSolved == false && count < 20)
            {
                Line pendingLine = corner.pendingLine1;

                // Tries a random def first and then the other, if there is one.
                ShapeDef[] shapeDefs = VoHelp.ShuffleList(optionsList);

                Shape shape = AddShape(pendingLine, shapeDefs[0]);
                // With a single option, as on the first step, a failed def leaves no other to try.
                if (shape == null && shapeDefs.Length > 1)
                {
                    shape = AddShape(pendingLine, shapeDefs[1]);
                }
                if (shape == null)
                {
                    break;
                }
                shapes.Add(shape);
                count++;
            }

            if (count >= 20)
            {
                Debug.LogWarning("Failed to solve");
            }
        }

        /// <summary>
        /// Scales an internal position back to generator space before testing it against the
        /// outline.
        /// </summary>
        bool IsContained(Vector2 position)
        {
            return VoHelp2D.IsPointInPolygon(position * resultScale, outline);
        }

        bool IsMatch(SideId id1, SideId id2)
        {
            return id2 == GetMatchingSide(id1);
        }

        SideId GetMatchingSide(SideId id)
        {
            switch (id)
            {
                case SideId.A_Male:
                    return SideId.A_Female;
                case SideId.A_Female:
                    return SideId.A_Male;
                case SideId.B_Male:
                    return SideId.B_Female;
                case SideId.B_Female:
                    return SideId.B_Male;
            }
            return SideId.None;
        }

        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            sideScale = generator.p3SideScale;
            // The origin is converted into internal units: with a p3SideScale of 20, resultScale
            // is 0.2 and an origin of (10, 0) becomes (50, 0).
            origin = generator.origin / resultScale;
            outline = new List<Vector2>(generator.softOutline.points);

            if (IsContained(origin) == false)
            {
                Debug.LogError($"Origin ({origin}) is not contained in outline");
                return new List<List<Vector2>>();
            }

            // Turns of 36° and 144° give a thin rhombus with 36° and 144° corners; def2's turns of
            // 72° and 108° give the thick one.
            ShapeDef shapeDef1 = new ShapeDef(
                new SideId[] { SideId.A_Male, SideId.A_Female, SideId.B_Female, SideId.B_Male },
                new float[] { 36f, 144f, 36f, 144f });
            ShapeDef shapeDef2 = new ShapeDef(
                new SideId[] { SideId.A_Female, SideId.B_Female, SideId.B_Male, SideId.A_Male },
                new float[] { 72f, 108f, 72f, 108f });
            ShapeDef[] options = new ShapeDef[] {
                shapeDef1, shapeDef2
            };

            bool failed = false;
            int loop = 0;
            // Each pass is a fresh attempt. A pass that leaves a corner unsolved sets failed, and
            // the next pass starts over, up to 50 passes.
            do
            {
                shapes = new List<Shape>();
                cornerDict = new Dictionary<Tuple<float, float>, Corner>();
                pendingCorners = new List<Corner>();
                failed = false;

                ShapeDef initialShape = UnityEngine.Random.value < 0.5f ? shapeDef1 : shapeDef2;
                Vector2 initialPosition = new Vector2(Mathf.Floor(origin.x), Mathf.Floor(origin.y));
                // The state is empty here and no corner has boundary edges yet, so AddShape
                // accepts the starter shape and does not return null.
                Shape starterShape = AddShape(initialPosition, generator.angle, initialShape);
                shapes.Add(starterShape);

                int count = 0;
                while (pendingCorners.Count > 0 && count < kMaxCornerSteps)
                {
                    Corner currentCorner = GetNextPendingCorner();
                    if (currentCorner.hasLines)
                    {
                        if (count == 0)
                        {
                            // On the first step only the starter's def is allowed.
                            SolveCorner(currentCorner, initialShape);
                        }
                        else
                        {
                            SolveCorner(currentCorner, options);
                        }

                        // One unsolvable corner fails the whole attempt.
                        if (currentCorner.isSolved == false)
                        {
                            failed = true;
                            break;
                        }

                    }
                    else
                    {
                        // A corner without lines came from a rejected shape and was never used;
                        // removing it from cornerDict lets a later shape create it afresh.
                        cornerDict.Remove(Corner.GetKey(currentCorner.position));
                    }
                    pendingCorners.Remove(currentCorner);
                    count++;
                }

                // Hitting the step cap leaves the do loop at once, without a retry.
                if (count >= kMaxCornerSteps)
                {
                    Debug.LogError("Infinite Loop");
                    break;
                }

                loop++;
            } while (failed && loop < 50);

            // After 50 failed passes, no rhombi are returned.
            if (failed)
            {
                shapes.Clear();

                Debug.LogError("Too many failures");
            }



            List<List<Vector2>> result = new List<List<Vector2>>();
            foreach (Shape shape in shapes)
            {
                // Outlines are scaled back from internal units to the generator's space.
                result.Add(shape.GetOutline(resultScale));
            }

            return result;
        }
    }
}
