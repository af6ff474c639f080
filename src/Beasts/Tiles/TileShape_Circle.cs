using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    // A round shape of the given radius around the object's pivot; its outline is a polygon with
    // segments corners.
    public class TileShape_Circle : TileShape
    {
        public float radius = 100f;
        public int segments = 32;

        protected override List<Vector2> GetOutline()
        {
            List<Vector2> points = new List<Vector2>();
            int count = Mathf.Max(3, segments);
            for (int i = 0; i < count; i++)
            {
                float angle = i * Mathf.PI * 2f / count;
                points.Add(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
            }
            return points;
        }

        public override Vector2 GetCenter()
        {
            return transform.position;
        }
    }
}
