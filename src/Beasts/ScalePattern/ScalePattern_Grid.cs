/*
 * Covers the generator's soft outline with a rotated grid of rectangular cells, and returns each
 * cell as four corner points. GenerateOutlines first rejects an origin that lies outside the
 * outline. It can then shift the origin so the first cell is centred on it, and flood-fills from
 * that start corner. Each pending corner builds a cell along two perpendicular directions. A cell
 * with at least one corner inside the outline is emitted and queues the start corners of its four
 * edge-adjacent cells. The pending and processed sets keep a corner from being visited twice, and
 * newly queued corners are kept in debugPoints for OnDrawGizmos.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Grid : ScalePattern
    {
        const float kHashScale = 1f;
        List<HashVector> debugPoints;

        bool IsContained(Vector2 position, List<Vector2> outline)
        {
            return VoHelp2D.IsPointInPolygon(position, outline);
        }

        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            Vector2 origin = generator.origin;
            List<Vector2> outline = new List<Vector2>(generator.softOutline.points);
            float cellWidth = generator.gridCellWidth;
            float cellHeight = generator.gridCellHeight;
            // dir1 follows the generator angle and dir2 is turned 90° from it. Both have unit
            // length, so the cell width and height set the edge lengths directly.
            Vector2 dir1 = VoHelp2D.GetVector(generator.angle, 1f);
            Vector2 dir2 = VoHelp2D.GetVector(generator.angle + 90f, 1f);

            if (IsContained(origin, outline) == false)
            {
                Debug.LogError($"Origin ({origin}) is not contained in outline");
                return new List<List<Vector2>>();
            }

            if (generator.gridAlignToCorner == false)
            {
                // Without corner alignment, the start corner moves half a cell back along dir1 and
                // along dir2, so the first cell is centred on the origin.
                origin -= dir1 * cellWidth * 0.5f + dir2 * cellHeight * 0.5f;
            }

            HashSet<HashVector> processed = new HashSet<HashVector>();
            HashSet<HashVector> pending = new HashSet<HashVector>();
            pending.Add(new HashVector(origin, kHashScale));

            List<List<Vector2>> result = new List<List<Vector2>>();
            // Recreated on each call, so the gizmos show only the latest generation.
            debugPoints = new List<HashVector>();

            int count = 0;
            // At most 500 corners are visited; hitting the cap logs an error below.
            while (pending.Count > 0 && count < 500)
            {
                HashVector cellCorner = pending.First();

                // The corners go start, along dir1 by the width, along dir2 by the height, then
                // back along dir1, so the four points trace the cell's perimeter in order.
                Vector2[] points = new Vector2[4];
                points[0] = cellCorner.vector;
                points[1] = points[0] + dir1 * cellWidth;
                points[2] = points[1] + dir2 * cellHeight;
                points[3] = points[2] - dir1 * cellWidth;

                int numContained = 0;
                foreach (Vector2 point in points)
                {
                    if (IsContained(point, outline))
                    {
                        numContained++;
                    }

                }

                // A cell that only partly overlaps the outline still counts: one corner inside out
                // of four is enough. A cell with no corner inside is dropped and queues no
                // neighbours, which ends the flood at that spot.
                if (numContained > 0)
                {
                    result.Add(new List<Vector2>(points));

                    // Start corners of the four cells sharing an edge with this one, one cell
                    // height away along dir2 or one cell width away along dir1, in each direction.
                    foreach (Vector2 newPoint in new Vector2[] {
                        points[0] + dir2 * cellHeight,
                        points[0] + dir1 * cellWidth,
                        points[0] - dir2 * cellHeight,
                        points[0] - dir1 * cellWidth
                    })
                    {
                        HashVector newVec = new HashVector(newPoint, kHashScale);
                        if (processed.Contains(newVec) == false && pending.Contains(newVec) == false)
                        {
                            debugPoints.Add(newVec);
                            pending.Add(newVec);
                        }
                    }
                }

                processed.Add(cellCorner);
                pending.Remove(cellCorner);
                count++;
            }

            if (count >= 500)
            {
                Debug.LogError("Infinite loop!");
            }

            return result;
        }

        public override void OnDrawGizmos(Transform transform)
        {
            if (debugPoints == null)
            {
                return;
            }

            float gizmoSize = 8f;
            Gizmos.color = Color.yellow;
            foreach (HashVector point in debugPoints)
            {
                Gizmos.DrawWireSphere(transform.TransformPoint(point.vector), gizmoSize);
                gizmoSize += 0.01f;
            }
        }
    }
}
