using System.Collections.Generic;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker
{
    // The route of one shot: the positions it passed with their flight time, and the impacts in
    // the order they happened. Complete marks the end of the shot.
    public class MovePath
    {
        public struct PathPoint
        {
            public Vector2 position;
            public float time;
        }

        public List<PathPoint> history { get; private set; } = new List<PathPoint>();
        public List<ImpactRecord> impacts { get; private set; } = new List<ImpactRecord>();
        public int bounceCount { get; private set; }
        public bool isCompleted { get; private set; }

        // The start position is recorded by the first AddPosition call.
        public MovePath(Vector2 startPosition, Vector2 startDir)
        {
        }

        public void AddPosition(Vector2 position, float time)
        {
            history.Add(new PathPoint { position = position, time = time });
        }

        // Numbers the impact along the path (index, and bounceIndex for bounces) and counts
        // bounces.
        public void AddImpact(ImpactRecord impact)
        {
            impact.index = impacts.Count;
            if (impact.isBounce)
            {
                impact.bounceIndex = bounceCount;
                bounceCount++;
            }
            impacts.Add(impact);
        }

        // The final position is added at the time of the last recorded point.
        public void Complete(Vector2 endPosition, Vector2 endDir)
        {
            float time = history.Count > 0 ? history[history.Count - 1].time : 0f;
            if (history.Count == 0 || history[history.Count - 1].position != endPosition)
            {
                AddPosition(endPosition, time);
            }
            isCompleted = true;
        }
    }
}
