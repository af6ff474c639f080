/*
 * Generate copies the outline into vertices at z 0, with normals facing -z and UVs equal to the
 * local positions, and triangulates them by ear clipping. It then puts the new mesh on the
 * MeshFilter, adding a MeshFilter if there is none, writes the vertex colours through RefreshData,
 * and sets the material. Awake builds a mesh only when the outline has at least three points and
 * the object has no mesh yet. RenderOrder reads and writes the MeshRenderer's sorting fields.
 * globalOutline maps the points through the transform.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
    // Builds a flat mesh from an outline (local space, either winding, may be concave) into the
    // MeshFilter on the same object. Generate runs on Awake when an outline is already set.
    public class MeshGenerator : MonoBehaviour
    {
        // Sorting of the generated mesh, kept on the MeshRenderer.
        public class RenderOrder
        {
            private readonly MeshGenerator owner;

            /// <summary>
            /// The wrapper keeps only the owner and looks up the renderer on every access, so a
            /// renderer added later is picked up.
            /// </summary>
            public RenderOrder(MeshGenerator owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Without a MeshRenderer, reading gives "Default" and writes are dropped.
            /// </summary>
            public string sortingLayer
            {
                get => owner.meshRenderer != null ? owner.meshRenderer.sortingLayerName : "Default";
                set
                {
                    if (owner.meshRenderer != null)
                    {
                        owner.meshRenderer.sortingLayerName = value;
                    }
                }
            }

            /// <summary>
            /// Without a MeshRenderer, reading gives 0 and writes are dropped.
            /// </summary>
            public int orderInLayer
            {
                get => owner.meshRenderer != null ? owner.meshRenderer.sortingOrder : 0;
                set
                {
                    if (owner.meshRenderer != null)
                    {
                        owner.meshRenderer.sortingOrder = value;
                    }
                }
            }
        }

        /// <summary>
        /// With fewer than three points, the mesh gets vertices but no triangles.
        /// </summary>
        public List<Vector2> outline = new List<Vector2>();
        // Given to the MeshRenderer by Generate when set.
        public Material material;
        // Vertex data carried to the shader: a colour on every vertex, and extra UV channels.
        public bool colorVertexes;
        public Color color = Color.white;
        public bool generateUv3;
        public Vector2 uv3;
        public bool generateUv4;
        public Vector2 uv4;
        public bool generateUv5;
        public Vector2 uv5;

        public MeshFilter meshFilter => GetComponent<MeshFilter>();
        public MeshRenderer meshRenderer => GetComponent<MeshRenderer>();
        /// <summary>
        /// A new wrapper is made on every read, which is harmless because it holds no state of its
        /// own.
        /// </summary>
        public RenderOrder renderOrder => new RenderOrder(this);

        // A new list of the outline points in world space.
        public List<Vector2> globalOutline
        {
            get
            {
                List<Vector2> points = new List<Vector2>(outline.Count);
                foreach (Vector2 point in outline)
                {
                    // TransformPoint applies position, rotation and scale, and the conversion back
                    // to Vector2 drops z.
                    points.Add(transform.TransformPoint(point));
                }
                return points;
            }
        }

        private void Awake()
        {
            MeshFilter filter = meshFilter;
            // An existing sharedMesh, such as one already assigned in the scene, is kept.
            if (outline != null && outline.Count >= 3 && (filter == null || filter.sharedMesh == null))
            {
                Generate();
            }
        }

        public void Generate()
        {
            MeshFilter filter = meshFilter;
            if (filter == null)
            {
                // Only a MeshFilter is added here. Without a MeshRenderer, the material below is
                // not set.
                filter = gameObject.AddComponent<MeshFilter>();
            }

            // A null outline is treated as empty, which gives a mesh with no vertices.
            List<Vector2> points = outline ?? new List<Vector2>();
            Vector3[] vertices = new Vector3[points.Count];
            Vector3[] normals = new Vector3[points.Count];
            Vector2[] uv = new Vector2[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                vertices[i] = points[i];
                normals[i] = Vector3.back;
                // One UV unit per local unit, taken straight from the point's x and y.
                uv[i] = points[i];
            }

            Mesh mesh = new Mesh();
            mesh.name = name;
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = uv;
            // Triangles are set after the vertices because Unity checks the indices against the
            // vertex array already on the mesh.
            mesh.triangles = Triangulate(points).ToArray();
            filter.mesh = mesh;
            // RefreshData reads the mesh back from the filter, so it must run after the assignment
            // above.
            RefreshData();

            if (material != null && meshRenderer != null)
            {
                meshRenderer.sharedMaterial = material;
            }
        }

        // Writes the vertex colours onto the current mesh without rebuilding it. The extra UV
        // channels only feed the shaders, which are not drawn here, so they stay on this component.
        public void RefreshData()
        {
            MeshFilter filter = meshFilter;
            if (filter == null || filter.sharedMesh == null)
            {
                return;
            }
            Mesh mesh = filter.sharedMesh;
            Color[] colors = new Color[mesh.vertexCount];
            for (int i = 0; i < colors.Length; i++)
            {
                // With colorVertexes off, every vertex is written white, so turning it off clears
                // an earlier tint on the next refresh.
                colors[i] = colorVertexes ? color : Color.white;
            }
            mesh.colors = colors;
        }

        // Ear clipping. Triangles are wound clockwise, facing a camera that looks along +z.
        private static List<int> Triangulate(List<Vector2> points)
        {
            List<int> triangles = new List<int>();
            int n = points.Count;
            // Fewer than three points give no triangles.
            if (n < 3)
            {
                return triangles;
            }

            // This is twice the signed shoelace area, and a positive value means counter-clockwise
            // with y up. Example: the square (0,0),(1,0),(1,1),(0,1) gives terms 0, 1, 1 and 0,
            // for a total of 2, so counterClockwise is true.
            float area = 0f;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[(i + 1) % n];
                area += a.x * b.y - b.x * a.y;
            }
            bool counterClockwise = area > 0f;

            List<int> remaining = new List<int>(n);
            for (int i = 0; i < n; i++)
            {
                remaining.Add(i);
            }

            // Each pass removes exactly one index, either an ear or the forced cut, so three
            // indices remain after n - 3 passes and the guard is never reached.
            int guard = 0;
            while (remaining.Count > 3 && guard < n * n)
            {
                guard++;
                bool clipped = false;
                for (int i = 0; i < remaining.Count; i++)
                {
                    // Neighbours wrap around the ring of indices that are still left.
                    int prev = remaining[(i + remaining.Count - 1) % remaining.Count];
                    int cur = remaining[i];
                    int next = remaining[(i + 1) % remaining.Count];
                    if (!IsEar(points, remaining, prev, cur, next, counterClockwise))
                    {
                        continue;
                    }
                    AddTriangle(triangles, prev, cur, next, counterClockwise);
                    remaining.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped)
                {
                    // Degenerate or self-touching outline: cut the first corner so the loop ends.
                    AddTriangle(triangles, remaining[remaining.Count - 1], remaining[0], remaining[1], counterClockwise);
                    remaining.RemoveAt(0);
                }
            }
            // The last three indices form the closing triangle.
            if (remaining.Count == 3)
            {
                AddTriangle(triangles, remaining[0], remaining[1], remaining[2], counterClockwise);
            }
            return triangles;
        }

        private static bool IsEar(List<Vector2> points, List<int> remaining, int prev, int cur, int next, bool counterClockwise)
        {
            Vector2 a = points[prev];
            Vector2 b = points[cur];
            Vector2 c = points[next];
            // This is the z of (b - a) × (c - a). A corner is convex only when its sign matches
            // the winding, and zero (collinear) is rejected. Example: in the counter-clockwise
            // square, the corner (0,1),(0,0),(1,0) gives 0·(-1) - (-1)·1 = 1, so it is convex.
            float cross = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
            if (counterClockwise ? cross <= 0f : cross >= 0f)
            {
                return false;
            }
            // Any other remaining vertex inside the candidate triangle, or on its edge, blocks the
            // clip. So does a duplicate point under another index.
            foreach (int index in remaining)
            {
                if (index == prev || index == cur || index == next)
                {
                    continue;
                }
                if (IsInTriangle(points[index], a, b, c))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsInTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            // Each d is the side of p against one edge. A mix of negative and positive means p is
            // outside, so zeros (on an edge) count as inside.
            float d1 = (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y);
            float d2 = (p.x - c.x) * (b.y - c.y) - (b.x - c.x) * (p.y - c.y);
            float d3 = (p.x - a.x) * (c.y - a.y) - (c.x - a.x) * (p.y - a.y);
            bool hasNegative = d1 < 0f || d2 < 0f || d3 < 0f;
            bool hasPositive = d1 > 0f || d2 > 0f || d3 > 0f;
            return !(hasNegative && hasPositive);
        }

        private static void AddTriangle(List<int> triangles, int a, int b, int c, bool counterClockwise)
        {
            // Unity treats clockwise triangles (seen from the camera) as front faces.
            triangles.Add(a);
            // A counter-clockwise outline makes a, b, c counter-clockwise, so b and c swap. A
            // clockwise outline keeps its order.
            triangles.Add(counterClockwise ? c : b);
            triangles.Add(counterClockwise ? b : c);
        }
    }

    /// <summary>
    /// Helpers on outline lists, such as a MeshGenerator's outline or globalOutline.
    /// </summary>
    public static class OutlineExtensions
    {
        // The area centre of an outline.
        public static Vector2 GetCenter(this List<Vector2> outline)
        {
            return VoHelp2D.GetCenter(outline);
        }
    }
}
