using UnityEngine;

namespace BeastBreaker
{
    // Game-wide tuning values (speed and pause multipliers) and shared movement math. Reached
    // through I, which is the instance set in Awake, or one made on first use when the scene
    // has none.
    public class GameManager : MonoBehaviour
    {
        private static GameManager instance;

        public static GameManager I
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("GameManager").AddComponent<GameManager>();
                }
                return instance;
            }
        }

        // Scales the fixed pauses between fight phases.
        public float pauseMultiplier = 1f;
        // Speed the beast's primary animation plays at.
        public float beastAnimationSpeed = 1f;
        // Scales how fast projectiles travel.
        public float projectileSpeed = 1f;
        // Scales the length of freeze frames.
        public float freezeFrameMultiplier = 1f;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        // Reflects vector off a surface with the given normal, then snaps the reflected direction
        // to the closest of the four 90-degree directions (right, up, left, down) that leaves the
        // surface. The result keeps the length of vector.
        public static Vector2 BounceAndSnapVectorOffOfSurface(Vector2 vector, Vector2 surfaceNormal)
        {
            Vector2 normal = surfaceNormal.normalized;
            Vector2 reflected = vector - 2f * Vector2.Dot(vector, normal) * normal;

            Vector2[] candidates = { Vector2.right, Vector2.up, Vector2.left, Vector2.down };
            Vector2 best = Vector2.zero;
            float bestDot = float.NegativeInfinity;
            foreach (Vector2 candidate in candidates)
            {
                // Directions that run into or along the surface are not a bounce.
                if (Vector2.Dot(candidate, normal) <= 1e-4f)
                {
                    continue;
                }
                float dot = Vector2.Dot(candidate, reflected);
                if (dot > bestDot)
                {
                    bestDot = dot;
                    best = candidate;
                }
            }
            return best * vector.magnitude;
        }
    }
}
