/*
 * Breaks a tile's inner mesh into flying pieces. ShatterTile copies the mesh triangles into world
 * space and cuts them repeatedly along random planes whose normals lie in the XY plane. It then
 * spawns one pooled fragment per piece, with a velocity pushing away from a focal point chosen
 * from the damage flavor and impact. Each fragment gets its own mesh built around its spawn point,
 * slows by friction every frame, and shrinks to nothing after a short delay before returning to
 * its pool. When an impact is recorded, sparkle particles spawn at the tile center and go back to
 * their pool once they finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Battle;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Beasts.Tiles {
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class ShatteredTileFragment : MonoBehaviour {
        /// <summary>
        /// A group of triangles with running axis-aligned bounds. With no triangles the bounds stay
        /// at the infinities.
        /// </summary>
        class FragmentData {
            public Vector3 center {
                get {
                    // Middle of the bounding box, not the vertex average: x from 0 to 10 and y
                    // from 0 to 4 give (5, 2).
                    return new Vector3((this.minX + this.maxX) / 2, (this.minY + this.maxY) / 2, (this.minZ + this.maxZ) / 2);
                }
            }

            public List<Triangle> triangles = new List<Triangle>();
            public float minX = float.PositiveInfinity;
            public float maxX = float.NegativeInfinity;
            public float minY = float.PositiveInfinity;
            public float maxY = float.NegativeInfinity;
            public float minZ = float.PositiveInfinity;
            public float maxZ = float.NegativeInfinity;

            /// <summary>
            /// Widens the bounds as each triangle arrives, so center and the split plane need no
            /// extra pass over the triangles.
            /// </summary>
            public void AddTriangle(Triangle triangle) {
                this.triangles.Add(triangle);
                this.minX = Mathf.Min(this.minX, triangle.point1.x, triangle.point2.x, triangle.point3.x);
                this.maxX = Mathf.Max(this.maxX, triangle.point1.x, triangle.point2.x, triangle.point3.x);
                this.minY = Mathf.Min(this.minY, triangle.point1.y, triangle.point2.y, triangle.point3.y);
                this.maxY = Mathf.Max(this.maxY, triangle.point1.y, triangle.point2.y, triangle.point3.y);
                this.minZ = Mathf.Min(this.minZ, triangle.point1.z, triangle.point2.z, triangle.point3.z);
                this.maxZ = Mathf.Max(this.maxZ, triangle.point1.z, triangle.point2.z, triangle.point3.z);
            }
        }

        /// <summary>
        /// Point order is the winding order used for the mesh, so every step that copies or cuts a
        /// triangle keeps it.
        /// </summary>
        struct Triangle {
            public Vector3 point1;
            public Vector3 point2;
            public Vector3 point3;

            public Triangle(Vector3 point1, Vector3 point2, Vector3 point3) {
                this.point1 = point1;
                this.point2 = point2;
                this.point3 = point3;
            }
        }

        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;

        /// <summary>
        /// World units per second, scaled down by friction once per frame in Update.
        /// </summary>
        private Vector3 velocity;
        private float friction;
        private float timeSinceShown;
        private float preFadeDuration;
        /// <summary>
        /// Scale stays at 1 for preFadeDuration seconds, then shrinks to 0 over fadeDuration.
        /// </summary>
        private float fadeDuration;

        void Awake() {
            this.meshRenderer = this.GetComponent<MeshRenderer>();
            this.meshFilter = this.GetComponent<MeshFilter>();

            this.velocity = Vector3.zero;
            this.friction = 0;
            this.timeSinceShown = 0;
            this.preFadeDuration = 1.0f;
            this.fadeDuration = 1.0f;
        }

        /// <summary>
        /// Friction is applied per frame, not per second: at 0.05, the velocity after 10 frames is
        /// 0.95^10, about 0.60 of its start.
        /// </summary>
        void Update() {
            this.timeSinceShown += Time.deltaTime;

            this.velocity = this.velocity * (1 - this.friction);
            this.transform.position = this.transform.position + this.velocity * Time.deltaTime;

            // With preFade 0.05 and fade 0.25, at t = 0.175 the scale is 1 - 0.125 / 0.25 = 0.5.
            // Before 0.05 the clamp keeps it at 1.
            var scale = 1 - Mathf.Clamp01((this.timeSinceShown - this.preFadeDuration) / this.fadeDuration);
            this.transform.localScale = new Vector3(scale, scale, scale);

            // Despawns at the moment the scale reaches 0.
            if (this.timeSinceShown >= this.preFadeDuration + this.fadeDuration) {
                FightManager.I.effects.shatteredTileFragmentPrefabPool.Despawn(this.gameObject);
            }
        }

        /// <summary>
        /// Resets every per-use value because these objects come from a pool. The mesh must have
        /// its vertices relative to the final position, which is the given position plus velocity /
        /// 60.
        /// </summary>
        public void Show(Vector3 position, Mesh mesh, Vector3 velocity, DamageRecord damageRecord = null) {
            this.transform.SetParent(null);
            this.transform.position = position;
            this.transform.rotation = Quaternion.identity;
            this.transform.localScale = Vector3.one;

            // The mesh made for the previous shatter is destroyed as it is replaced.
            Destroy(this.meshFilter.mesh);
            this.meshFilter.mesh = mesh;

            this.velocity = velocity;

            // Pop fragments lose 30% of their speed each frame, so they stop quickly; all others
            // lose 5%.
            if (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.Pop) {
                this.friction = 0.3f;
            }
            else {
                this.friction = 0.05f;
            }

            this.timeSinceShown = 0;

            // Only a last vital core death keeps fragments at full size for 0.4 s; all other
            // flavors start shrinking after 0.05 s.
            if (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.LastVitalCoreDeath) {
                this.preFadeDuration = 0.4f;
            }
            else {
                this.preFadeDuration = 0.05f;
            }

            // Powerful area of effect hits also hold full size for 0.15 s.
            if (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.PowerfulAreaOfEffect) {
                this.preFadeDuration += 0.1f;
            }

            // A random fade length so fragments of one tile don't vanish at the same instant.
            this.fadeDuration = UnityEngine.Random.Range(0.15f, 0.35f);

            //~ Add some pre-movement so there's no visible pop
            this.transform.position = this.transform.position + velocity/60;
        }

        /// <summary>
        /// Works in world space from the tile's inner mesh. A null damageRecord counts as no
        /// special flavor, and no sparkles spawn without an impact.
        /// </summary>
        public static void ShatterTile(Tile tile, DamageRecord damageRecord = null) {
            var impactRecord = damageRecord?.ImpactRecord;

            Mesh baseMesh = tile.innerTile.meshFilter.mesh;
            // Points are moved to world space so fragment meshes can be built around their own
            // spawn positions with no parent transform.
            Vector3[] points = baseMesh.vertices.Select(x => tile.innerTile.transform.TransformPoint(x)).ToArray();

            FragmentData remainingData = new FragmentData();
            // Steps through whole index triples; the bound stops before any incomplete triple at
            // the end.
            for (int i = 0; i < baseMesh.triangles.Length - 2; i += 3) {
                //~ Triangle mesh triangles are in clockwise order when the scale of the parent is negative in only x or y, so reverse the points
                bool reverse = (tile.innerTile.transform.lossyScale.x > 0) != (tile.innerTile.transform.lossyScale.y > 0);
                // A mirror in only one of x and y, for example scale (-1, 1), is baked into the
                // world points and flips the winding, so points 2 and 3 are swapped to restore it.
                remainingData.AddTriangle(new Triangle(points[baseMesh.triangles[i + 0]], points[baseMesh.triangles[i + (reverse ? 2 : 1)]], points[baseMesh.triangles[i + (reverse ? 1 : 2)]]));
            }

            // Taken before splitting, so it stays the box center of the whole tile.
            Vector3 tileCenter = remainingData.center;

            List<FragmentData> fragments = new List<FragmentData>() {
                remainingData,
            };

            // Once a pass has produced more than 4 pieces, the remaining fragments pass through
            // uncut. If every cut yields two halves, the count runs 1, 2, 4 over two passes. Seven
            // passes go 1, 2, 4, 7, 10, 13, 16, 19, so growth becomes linear instead of doubling.
            int iterationCount = (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.LastVitalCoreDeath) ? 7 : 2;
            for (int i = 0; i < iterationCount; i++) {
                List<FragmentData> newFragments = new List<FragmentData>();
                foreach (var fragment in fragments) {
                    if (newFragments.Count > 4) {
                        // ~ To prevent an exponential explosion in fragment count, we cap the new fragment count to 4
                        newFragments.Add(fragment);
                    }
                    else {
                        newFragments.AddRange(SplitFragmentInHalf(fragment));
                    }
                }
                fragments = newFragments;
            }

            // Pop, last vital core death and hits with no impact record burst outward from the
            // tile center.
            Vector3 focal = tileCenter;

            if (impactRecord != null) {
                if (damageRecord?.flavor != DamageRecord.DamageFlavor.Pop && damageRecord?.flavor != DamageRecord.DamageFlavor.LastVitalCoreDeath) {
                    if (impactRecord.isAreaOfEffect) {
                        focal = impactRecord.pos;
                    }
                    else {
                        // Focal lies 55% of the way from the impact point to a point 500 units
                        // back along the incoming direction from the tile center. Impact (0,0),
                        // center (100,0) and direction (1,0) give (-220,0), so fragments fly
                        // roughly along the shot.
                        focal = Vector3.Lerp(new Vector3(impactRecord.pos.x, impactRecord.pos.y, 0), tileCenter - 500 * new Vector3(impactRecord.preImpactDir.x, impactRecord.preImpactDir.y, 0), 0.55f);
                    }
                }
            }

            // Squared distances are compared and only the two extremes are square-rooted, which
            // gives the same min and max because sqrt keeps order.
            float centerDistanceMin = float.PositiveInfinity;
            float centerDistanceMax = float.NegativeInfinity;
            foreach (var fragment in fragments) {
                float sqrDist = (fragment.center - focal).sqrMagnitude;
                centerDistanceMin = Mathf.Min(centerDistanceMin, sqrDist);
                centerDistanceMax = Mathf.Max(centerDistanceMax, sqrDist);
            }

            centerDistanceMin = Mathf.Sqrt(centerDistanceMin);
            centerDistanceMax = Mathf.Sqrt(centerDistanceMax);

            foreach (var fragment in fragments) {
                Vector3 velocity = Vector3.zero;
                Vector3 vectorFromFocal = fragment.center - focal;

                // A fragment centered exactly on the focal point has no direction and is spawned
                // with zero velocity.
                if (vectorFromFocal.sqrMagnitude > 0) {
                    float dist = vectorFromFocal.magnitude;
                    Vector3 direction = vectorFromFocal / dist;

                    // Speed here grows with raw distance: a fragment 50 units from the impact
                    // moves at 4 × 250 = 1000.
                    if (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.PowerfulAreaOfEffect) {
                        velocity = 4 * (dist + 200) * direction;
                    }
                    else {
                        // The Max(1, ...) avoids dividing by zero when all fragments are equally
                        // far, which gives 0. With distances 20 to 120, a fragment at 70 gets 0.5,
                        // and the default speed is 2000 × 0.6 = 1200.
                        float distF = (dist - centerDistanceMin) / Mathf.Max(1, centerDistanceMax - centerDistanceMin); // ~ Distance between 0 and 1
                        if (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.LastVitalCoreDeath) {
                            velocity = 5000 * Mathf.Lerp(0.6f, 1.0f, distF) * direction;
                        }
                        else if (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.Pop) {
                            velocity = 5000 * Mathf.Lerp(0.7f, 1.0f, distF) * direction;
                        }
                        else {
                            velocity = 2000 * Mathf.Lerp(0.2f, 1.0f, distF) * direction;
                        }
                    }
                }

                SpawnShatteredTileFragment(fragment, velocity, damageRecord);
            }

			// Spawn sparkles after creating fragments
			if (impactRecord != null) {
				// Pop and last vital core death use the omnidirectional sparkles; every other
				// flavor uses the directional set, which is rotated below.
				ParticleEffect sparkles;
				PrefabPool sparklesPool;

				if (damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.Pop
					|| damageRecord != null && damageRecord.flavor == DamageRecord.DamageFlavor.LastVitalCoreDeath) {
					sparklesPool = FightManager.I.effects.omnidirectionalTileSparklesPrefabPool;
				}
				else {
					sparklesPool = FightManager.I.effects.tileSparklesPrefabPool;
				}
				sparkles = sparklesPool.Spawn<ParticleEffect>();

				sparkles.transform.SetParent(null);
				sparkles.transform.position = tileCenter;
				// Area hits turn the sparkles' local up away from the impact point. Other hits
				// rotate by preImpactAngle - 90, which points local up at preImpactAngle degrees
				// from +x.
				if (impactRecord.isAreaOfEffect) {
					Vector2 fromImpact = new Vector2(tileCenter.x - impactRecord.pos.x, tileCenter.y - impactRecord.pos.y);
					sparkles.transform.eulerAngles = new Vector3(0, 0, Vector2.SignedAngle(Vector2.up, fromImpact));
				}
				else {
					sparkles.transform.eulerAngles = new Vector3(0, 0, impactRecord.preImpactAngle - 90);
				}
				sparkles.transform.localScale = Vector3.one;
				// Clearing onFinish drops this handler, so the next Spawn of the same pooled
				// effect does not add a second despawn call.
				sparkles.onFinish += () => {
					sparkles.onFinish = null;
					// Returns the effect to the pool it was taken from.
					sparklesPool.Despawn<ParticleEffect>(sparkles);
				};
				sparkles.Play();
			}
        }

        /// <summary>
        /// Cuts along a plane through a random point in the middle 30 to 70% of the bounding box on
        /// each axis. Whole triangles go to one side, and crossing ones are split. Empty halves are
        /// dropped, so the result has two pieces, one, or none for an empty input.
        /// </summary>
        private static List<FragmentData> SplitFragmentInHalf(FragmentData fragment) {
            FragmentData newFragment1 = new FragmentData();
            FragmentData newFragment2 = new FragmentData();

            // insideUnitCircle has z = 0, so every cut plane contains the z direction and the cut
            // line runs across the XY plane.
            Vector3 normal = UnityEngine.Random.insideUnitCircle.normalized;
            Vector3 planePoint = new Vector3(
                Mathf.Lerp(fragment.minX, fragment.maxX, UnityEngine.Random.Range(0.3f, 0.7f)),
                Mathf.Lerp(fragment.minY, fragment.maxY, UnityEngine.Random.Range(0.3f, 0.7f)),
                Mathf.Lerp(fragment.minZ, fragment.maxZ, UnityEngine.Random.Range(0.3f, 0.7f)));
            Plane plane = new Plane(normal, planePoint);

            foreach (var triangle in fragment.triangles) {
                var side1 = plane.GetSide(triangle.point1);
                var side2 = plane.GetSide(triangle.point2);
                var side3 = plane.GetSide(triangle.point3);

                if (side1 && side2 && side3) {
                    newFragment1.AddTriangle(triangle);
                }
                else if (!side1 && !side2 && !side3) {
                    newFragment2.AddTriangle(triangle);
                }
                else {
                    // The vertex alone on its side is passed first, and the three calls use cyclic
                    // rotations of the points, which keep the winding.
                    if (side1 != side2 && side1 != side3) {
                        SplitTriangle(triangle.point1, triangle.point2, triangle.point3, plane, side1 ? newFragment1 : newFragment2, side1 ? newFragment2 : newFragment1);
                    }
                    else if (side2 != side1 && side2 != side3) {
                        SplitTriangle(triangle.point2, triangle.point3, triangle.point1, plane, side2 ? newFragment1 : newFragment2, side2 ? newFragment2 : newFragment1);
                    }
                    else {
                        SplitTriangle(triangle.point3, triangle.point1, triangle.point2, plane, side3 ? newFragment1 : newFragment2, side3 ? newFragment2 : newFragment1);
                    }
                }
            }

			List<FragmentData> listToReturn = new List<FragmentData>();
			if (newFragment1.triangles.Count > 0) listToReturn.Add(newFragment1);
			if (newFragment2.triangles.Count > 0) listToReturn.Add(newFragment2);

			return listToReturn;
        }

        /// <summary>
        /// point1 must be alone on its side. It keeps a small triangle up to the two cut points,
        /// and the remaining quad is split into two triangles for the other fragment, all in the
        /// original winding.
        /// </summary>
        private static void SplitTriangle(Vector3 point1, Vector3 point2, Vector3 point3, Plane plane, FragmentData fragment1, FragmentData fragment2) {
            Vector3 p1p2 = FindCut(point1, point2, plane);
            Vector3 p1p3 = FindCut(point1, point3, plane);
            fragment1.AddTriangle(new Triangle(point1, p1p2, p1p3));
            fragment2.AddTriangle(new Triangle(p1p2, point2, point3));
            fragment2.AddTriangle(new Triangle(point3, p1p3, p1p2));
        }

        /// <summary>
        /// The mesh center matches where Show ends up after its pre-movement, so world vertex
        /// positions line up exactly with the tile's triangles.
        /// </summary>
        private static ShatteredTileFragment SpawnShatteredTileFragment(FragmentData fragment, Vector3 velocity, DamageRecord damageRecord = null) {
			ShatteredTileFragment shatteredTileFragment = FightManager.I.effects.shatteredTileFragmentPrefabPool.Spawn<ShatteredTileFragment>();
            shatteredTileFragment.Show(fragment.center, ShatteredTileFragment.CreateMesh(fragment, fragment.center + velocity * (1 / 60f)), velocity, damageRecord);
			return shatteredTileFragment;
        }

        /// <summary>
        /// Vertices are stored relative to center, and shared corners are merged so normals are
        /// recalculated over joined triangles.
        /// </summary>
        private static Mesh CreateMesh(FragmentData fragment, Vector3 center) {
            List<Vector3> vertices = new List<Vector3>();
            int[] triangles = new int[3 * fragment.triangles.Count];
            for (int i = 0; i < fragment.triangles.Count; i++) {
                triangles[3 * i] = ShatteredTileFragment.GetOrAddVertexToList(vertices, fragment.triangles[i].point1 - center);
                triangles[3 * i + 1] = ShatteredTileFragment.GetOrAddVertexToList(vertices, fragment.triangles[i].point2 - center);
                triangles[3 * i + 2] = ShatteredTileFragment.GetOrAddVertexToList(vertices, fragment.triangles[i].point3 - center);
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles;
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// Linear search with Unity's Vector3 equality, which treats very close points as the same
        /// vertex. Building a mesh this way is quadratic in its vertex count.
        /// </summary>
        private static int GetOrAddVertexToList(List<Vector3> list, Vector3 vertex) {
            for (int i = 0; i < list.Count; i++) {
                if (vertex == list[i]) {
                    return i;
                }
            }

            list.Add(vertex);
            return list.Count - 1;
        }

        /// <summary>
        /// v1 and v2 lie on opposite sides of the plane, so the point at the hit distance along the
        /// ray falls between them.
        /// </summary>
        private static Vector3 FindCut(Vector3 v1, Vector3 v2, Plane plane) {
            Ray ray = new Ray(v1, v2 - v1);
            plane.Raycast(ray, out float dist);
            return ray.GetPoint(dist);
        }
    }
}
