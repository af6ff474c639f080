using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    // A straight band of the given width that runs length units from the pivot along the local up
    // axis.
    public class TileShape_Line : TileShape
    {
        public float length = 100f;
        public float width = 100f;

        protected override List<Vector2> GetOutline()
        {
            float half = width / 2f;
            return new List<Vector2>
            {
                new Vector2(-half, 0f),
                new Vector2(-half, length),
                new Vector2(half, length),
                new Vector2(half, 0f),
            };
        }
    }
}
