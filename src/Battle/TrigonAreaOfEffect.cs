/*
 * Shapes an area of effect as a triangle. It converts three world points into the AreaOfEffect's
 * local space and gives the same points to both the mesh outline and the collider's first path, so
 * the drawn shape and the hit shape match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Battle
{
    [RequireComponent(typeof(AreaOfEffect))]
    public class TrigonAreaOfEffect : MonoBehaviour
    {
        public MeshGenerator meshGenerator;
        public PolygonCollider2D polyCollider;
        public AreaOfEffect aoe { get; private set; }
        
        private void Awake()
        {
            aoe = GetComponent<AreaOfEffect>();
        }

        public void SetPoints(List<Vector3> worldPoints)
        {
            // A wrong point count is only logged, because the loop reads just indices 0 to 2 and
            // any extra points are ignored.
            if (worldPoints.Count != 3)
            {
                Debug.LogError($"Expecting 3 points, got {worldPoints.Count}");
            }

            List<Vector2> localPoints = new List<Vector2>();
            for (int i = 0; i < 3; i++)
            {
                // The Vector3 from InverseTransformPoint is converted to a Vector2 when added,
                // which drops the local z value.
                localPoints.Add(aoe.transform.InverseTransformPoint(worldPoints[i]));
            }

            meshGenerator.outline = localPoints;
            meshGenerator.Generate();

            polyCollider.SetPath(0, localPoints.ToArray());
        }
    }
}
