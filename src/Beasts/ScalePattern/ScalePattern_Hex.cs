/*
 * Tiles the generator's soft outline with regular hexagons that share edges, and returns each
 * hexagon as six vertices. GenerateOutlines flood-fills from the generator origin. It emits a
 * hexagon around each pending centre, then queues each of the six neighbour centres that lies
 * inside the outline and is not yet processed or pending. A cap of 500 hexagons ends the loop with
 * a logged error. Contained neighbour centres are recorded in debugPoints for OnDrawGizmos.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Hex : ScalePattern
    {
        List<HashVector> debugPoints = new List<HashVector>();

        bool IsContained(Vector2 position, List<Vector2> outline)
        {
            return VoHelp2D.IsPointInPolygon(position, outline);
        }

        /// <summary>
        /// Vertices start at the given angle and step by 60°, so radius is the centre-to-vertex
        /// distance and the edge midpoints lie at angle + 30°, + 90° and so on.
        /// </summary>
        public List<Vector2> GenerateHexagon(Vector2 origin, float angle, float radius)
        {
            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i < 6; ++i)
            {
                points.Add(origin + VoHelp2D.GetVector(angle, radius));
                angle += 60f;
            }
            return points;
        }

        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            Vector2 origin = generator.origin;
            List<Vector2> outline = new List<Vector2>(generator.softOutline.points);
            float hexRadius = generator.hexRadius;
            HashSet<HashVector> processed = new HashSet<HashVector>();
            HashSet<HashVector> pending = new HashSet<HashVector>();
            // The origin centre is queued without a containment test, so its hexagon is always
            // emitted.
            pending.Add(new HashVector(origin, 1f));
            debugPoints.Clear();

            // This is the radius times the square root of 3, the distance between the centres of
            // two hexagons that share an edge; a radius of 10 gives about 17.32.
            float stepDist = Mathf.Sqrt(hexRadius * hexRadius + hexRadius * hexRadius + hexRadius * hexRadius);

            int count = 0;
            List<List<Vector2>> result = new List<List<Vector2>>();
            while (pending.Count > 0 && count < 500)
            {
                HashVector center = pending.First();
                result.Add(GenerateHexagon(center.vector, generator.angle, hexRadius));
                // Combined with stepDist, the 30° offset makes each of the six steps cross the
                // middle of one edge of the current hexagon.
                float angle = generator.angle + 30f;
                for (int i = 0; i < 6; ++i)
                {
                    HashVector newPoint = new HashVector(center.vector + VoHelp2D.GetVector(angle, stepDist), 1f);
                    angle += 60f;
                    if (IsContained(newPoint.vector, outline))
                    {
                        // Every contained neighbour is added, duplicates included; the list is
                        // cleared on each call.
                        debugPoints.Add(newPoint);
                        if (processed.Contains(newPoint) == false && pending.Contains(newPoint) == false)
                        {
                            pending.Add(newPoint);
                        }
                    }
                }

                processed.Add(center);
                pending.Remove(center);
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
