/*
 * Draws a LineRenderer trail from the projectile's move-path history, newest point first, covering
 * the last trailTime seconds. Once the path completes, the trail's reference time keeps advancing
 * so the line shortens and disappears.
 */
using System.Collections.Generic;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Rendering
{
    [RequireComponent(typeof(LineRenderer))]
    public class ProjectileTrail : MonoBehaviour
    {
        public Projectile projectile;
        public float trailTime = 2;
        
        public LineRenderer line { get; private set; }

        private float atTime;

        void Awake()
        {
            line = GetComponent<LineRenderer>();
        }

        void Update()
        {
            if (projectile.movePath == null)
            {
                line.positionCount = 0;
                line.SetPositions(new Vector3[0]);
                return;
            }

            List<Vector3> points = new List<Vector3>();
            int i = projectile.movePath.history.Count - 1;
            float time = projectile.movePath.history[i].time;
            // Example: last point at 3.0 with trailTime 2 keeps points after 1.0; the next frame
            // uses 3.0 plus frame time, and so on until no points remain.
            if (projectile.movePath.isCompleted)
            {
                time = Mathf.Max(time, atTime);
                atTime = time + World.deltaTime;
            }
            for (float t = time - trailTime; i >= 0 && projectile.movePath.history[i].time > t; i--)
            {
                points.Add(projectile.movePath.history[i].position);
            }
            line.positionCount = points.Count;
            line.SetPositions(points.ToArray());
        }
    }
}
