/*
 * Fills the generator's soft outline with equal circles packed in a hexagonal arrangement, and
 * returns each circle as a polygon. GenerateOutlines flood-fills outward from the generator
 * origin. It takes a centre from the pending set, emits its circle through GenerateCircle, and
 * queues each of the six touching neighbour centres that lies inside the outline and has not yet
 * been seen. The pending and processed sets, keyed by HashVector, keep a centre from being emitted
 * twice. Contained neighbour centres are also collected in debugPoints, which OnDrawGizmos draws
 * as spheres.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Circles : ScalePattern
    {
        List<HashVector> debugPoints = new List<HashVector>();

        bool IsContained(Vector2 position, List<Vector2> outline)
        {
            return VoHelp2D.IsPointInPolygon(position, outline);
        }

        /// <summary>
        /// Adds one point per loop pass, spaced 360/resolution degrees apart from angle 0 at the
        /// given radius, so a resolution of 8 gives 8 points 45° apart. A fractional resolution
        /// such as 6.5 runs 7 passes, and a resolution of 0 or less returns an empty list.
        /// </summary>
        public List<Vector2> GenerateCircle(Vector2 origin, float radius, float resolution)
        {
            List<Vector2> points = new List<Vector2>();

            float angle = 0f;
            float angleStep = 360f / resolution;
            for (int i = 0; i < resolution; ++i)
            {
                points.Add(origin + VoHelp2D.GetVector(angle, radius));
                angle += angleStep;
            }
            return points;
        }

        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            Vector2 origin = generator.origin;
            List<Vector2> outline = new List<Vector2>(generator.softOutline.points);
            float circleRadius = generator.circleRadius;
            HashSet<HashVector> pending = new HashSet<HashVector>();
            HashSet<HashVector> processed = new HashSet<HashVector>();

            // The origin is queued without a containment test, so its circle is always emitted,
            // even when the origin lies outside the outline.
            pending.Add(new HashVector(origin, 1f));

            // Touching circles of equal radius have centres two radii apart; a radius of 5 puts
            // the neighbours 10 units away.
            float stepDist = circleRadius * 2f;


            int count = 0;
            List<List<Vector2>> result = new List<List<Vector2>>();
            // At most 500 circles are emitted; reaching the cap ends the loop and logs an error
            // below.
            while (pending.Count > 0 && count < 500)
            {
                HashVector center = pending.First();
                result.Add(GenerateCircle(center.vector, circleRadius, generator.circleResolution));
                // Six directions 60° apart, starting 30° off the generator angle, give the
                // hexagonal packing.
                float angle = generator.angle + 30f;
                for (int i = 0; i < 6; ++i)
                {
                    HashVector newPoint = new HashVector(center.vector + VoHelp2D.GetVector(angle, stepDist), 1f);
                    angle += 60f;
                    // Only the centre point is tested, so circles near the edge can extend past
                    // the outline.
                    if (IsContained(newPoint.vector, outline))
                    {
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
