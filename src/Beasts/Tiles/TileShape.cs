using System.Collections.Generic;
using ClipperLib;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles
{
    // The outline of a tile or attack zone, in local space. With mortar, the inner outline is the
    // outline shrunk by mortarWidth; without it the inner outline is the outline itself.
    public class TileShape : MonoBehaviour
    {
        public List<Vector2> outline = new List<Vector2>();
        public bool hasMortar = true;
        public float mortarWidth;

        protected virtual List<Vector2> GetOutline()
        {
            return new List<Vector2>(outline);
        }

        public List<Vector2> GetInnerOutline()
        {
            List<Vector2> shape = GetOutline();
            if (!hasMortar || mortarWidth <= 0f || shape.Count < 3)
            {
                return shape;
            }
            return VoHelp2D.ExpandShape(shape, -mortarWidth, 0.25f, JoinType.jtMiter, EndType.etClosedPolygon) ?? new List<Vector2>();
        }

        // The centre of the outline, in world space.
        public virtual Vector2 GetCenter()
        {
            List<Vector2> shape = GetOutline();
            Vector2 local = shape.Count > 0 ? VoHelp2D.GetCenter(shape) : Vector2.zero;
            return transform.TransformPoint(local);
        }
    }
}
