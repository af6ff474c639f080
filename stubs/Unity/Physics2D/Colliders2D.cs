// Stand-in for UnityEngine's 2D colliders (engine not available here): shapes that Physics2D queries in world space.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal bool isLive => this != null && enabled && gameObject != null && gameObject.activeInHierarchy;

        public Bounds bounds
        {
            // This stub works the box out from the current transform on every read; in Unity the
            // value follows the physics state, which sees a moved transform only once transforms
            // are synced or the simulation steps.
            get
            {
                var s = Geometry2D.ShapeOf(this);
                if (s.min.x > s.max.x)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                return new Bounds(new Vector3((float)(s.min.x + s.max.x) / 2f, (float)(s.min.y + s.max.y) / 2f, transform.position.z), new Vector3((float)(s.max.x - s.min.x), (float)(s.max.y - s.min.y), 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return isLive && Geometry2D.Contains(Geometry2D.ShapeOf(this), new D2(point));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class PolygonCollider2D : Collider2D
    {
        // Copy-on-write: a change replaces the array, so shallow copies never share edits.
        internal Vector2[][] paths = { new Vector2[0] };

        public int pathCount
        {
            get { return paths.Length; }
            set { var a = new Vector2[value][]; for (int i = 0; i < value; i++) a[i] = i < paths.Length ? paths[i] : new Vector2[0]; paths = a; }
        }

        public Vector2[] points
        {
            get { return GetPath(0); }
            set { paths = new[] { (Vector2[])value.Clone() }; }
        }

        public Vector2[] GetPath(int index) { return (Vector2[])paths[index].Clone(); }

        public void SetPath(int index, Vector2[] path)
        {
            var a = new Vector2[Math.Max(paths.Length, index + 1)][];
            for (int i = 0; i < a.Length; i++) a[i] = i < paths.Length ? paths[i] : new Vector2[0];
            a[index] = (Vector2[])path.Clone();
            paths = a;
        }
    }
}
