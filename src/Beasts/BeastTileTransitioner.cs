/*
 * Moves every child tile from its current world pose back to the local pose it had at Awake, each
 * along its own quadratic Bézier curve after a staggered delay. SetState(Setup or PostSetup)
 * records the current pose, and PostSetup also records a possibly flipped scale. LateUpdate then
 * pins the tiles to that pose every frame. SetState(Animating) plays the sound and computes
 * targets, curve control points and negative start timers. LateUpdate then advances the timers,
 * and once every tile has finished it snaps the final position and rotation and returns to None.
 */
using System;
using System.Linq;
using DOTweenBB;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BeastBreaker.Beasts
{
    public class BeastTileTransitioner : MonoBehaviour
    {
        /// <summary>
        /// Each tile's timer runs from minus its delay up to duration, so a tile moves for
        /// `duration` seconds after its own delay.
        /// </summary>
        [SerializeField] private float duration = 1f; // Total time for all tiles to complete
        [SerializeField] private float maxDelay = 0.3f; // Max individual delay
        [SerializeField] private AnimationCurve delayCurve; // Controls delay timing
        [SerializeField] private AnimationCurve movementCurve; // Controls eased movement & spin
        [SerializeField] [EventRef] private string transitionSound;
        [SerializeField] float maxBezierControlOffsetMult = 2f;

        [Header("Extra Config")] [SerializeField] BezierMode bezierMode;

        [SerializeField] bool sizeBasedDelay; // Whether or not smaller sprites spin up first
        [SerializeField] bool delayScalesAfterCoresBarriers;

        public bool flipHorizontal;
        public bool flipVertical;

        TileTransitionData[] tiles;
        TransitionState state = TransitionState.None;


        /// <summary>
        /// Becomes true only when every tile's timer has reached duration; timers start negative,
        /// so it stays false for at least the first frame of animating.
        /// </summary>
        public bool isDone => tiles.All(x => x.timer >= duration);


        public enum BezierMode
        {
            Wild,
            Constrained,
            Fixed
        }

        public enum TransitionState
        {
            None,
            Setup,
            PostSetup,
            Animating
        }

        /// <summary>
        /// Original fields are fixed at Awake; start fields are set by Setup or PostSetup; target
        /// fields, bezierControl, timer and delaySortValue are set when Animating begins.
        /// </summary>
        private class TileTransitionData
        {
            public readonly Transform        transform;
            public readonly Tiles.Tile       tile;
            public readonly Vector3          originalLocalPosition;
            public readonly Quaternion       originalLocalRotation;
            public readonly Vector3          originalLocalScale;
            public          Vector2          startPosition;
            public          Quaternion       startRotation;
            public          Vector3          startScale;
            public          Vector2          targetPosition;
            public          Quaternion       targetRotation;
            public          Vector3          targetScale;
            public          Vector2          bezierControl;
            public          float            timer;
            public          float            delaySortValue;


            public TileTransitionData(Tiles.TileData tileData)
            {
                transform             = tileData.transform;
                tile = tileData.tile;
                originalLocalPosition = transform.localPosition;
                originalLocalRotation = transform.localRotation;
                originalLocalScale    = transform.localScale;
            }
        }


        private void Awake()
        {
            // Only tiles under this object at Awake are tracked, and tiles added afterwards are
            // not animated.
            tiles = GetComponentsInChildren<Tiles.TileData>().Select(x => new TileTransitionData(x)).ToArray();
        }

        /// <summary>
        /// LateUpdate runs after every Update, so the pinned or animated pose overrides transforms
        /// that were set earlier in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            switch (state)
            {
                case TransitionState.None: return;
                case TransitionState.Setup:
                case TransitionState.PostSetup:
                    SetupStateUpdate();
                    return;
                case TransitionState.Animating:
                    AnimatingStateUpdate();
                    return;
            }
        }


        public void SetState(TransitionState newState)
        {
            if (newState == TransitionState.Setup || newState == TransitionState.PostSetup)
            {
                foreach (TileTransitionData tile in tiles)
                {
                    // Start pose is captured in world space; startScale is written only for
                    // PostSetup.
                    tile.startPosition = tile.transform.position;
                    tile.startRotation = tile.transform.rotation;

                    if (newState == TransitionState.PostSetup)
                    {
                        // Each flip negates the original axis scale, e.g. an original (1,1,1) with
                        // flipHorizontal becomes (-1,1,1), and the animation later turns it back.
                        tile.startScale = new Vector3(tile.originalLocalScale.x * (flipHorizontal ? -1 : 1), tile.originalLocalScale.y * (flipVertical ? -1 : 1), tile.originalLocalScale.z);
                    }
                }
            }
            else if (newState == TransitionState.Animating)
            {
                SoundController.I.PlayOneShot(transitionSound);
                float maxDelaySortValue = float.MinValue;
                float minDelaySortValue = float.MaxValue;
                foreach (TileTransitionData tile in tiles)
                {
                    // The original local pose is mapped through the parent's current transform, so
                    // if the parent has moved, the tile lands where it now belongs.
                    tile.targetPosition = tile.transform.parent.TransformPoint(tile.originalLocalPosition);
                    tile.targetRotation = tile.transform.parent.rotation * tile.originalLocalRotation;
                    tile.targetScale    = tile.originalLocalScale;


                    Vector3 direction            = tile.tile.GetCenter() - tile.startPosition;
                    // Adding the same offset to both points leaves the distance unchanged, so this
                    // equals the straight-line distance from start to target.
                    float   expectedTravelLength = Vector2.Distance(tile.startPosition + (Vector2)direction, tile.targetPosition + (Vector2)direction);

                    if (sizeBasedDelay)
                    {
                        // Squared diagonal of the inner tile's world-space render bounds, so delay
                        // order follows tile size.
                        tile.delaySortValue = tile.tile.innerTile.meshRenderer.bounds.size.sqrMagnitude;
                    }
                    else
                    {
                        tile.delaySortValue = expectedTravelLength;
                    }

                    // The min and max over all tiles are used later to normalise each sort value
                    // to 0..1.
                    maxDelaySortValue = Mathf.Max(tile.delaySortValue, maxDelaySortValue);
                    minDelaySortValue = Mathf.Min(tile.delaySortValue, minDelaySortValue);


                    Vector2 moveDirection = (tile.targetPosition - tile.startPosition).normalized;
                    // The control point starts at the midpoint; with no offset the curve would be
                    // a straight line.
                    tile.bezierControl = (tile.startPosition + tile.targetPosition) / 2;
                    switch (bezierMode)
                    {
                        case BezierMode.Wild:
                            // Adds a random offset inside a circle of radius travel × mult, e.g.
                            // travel 2 and mult 2 allow up to 4 units from the midpoint.
                            tile.bezierControl += Random.insideUnitCircle * expectedTravelLength * maxBezierControlOffsetMult;
                            break;
                        case BezierMode.Fixed:
                            // Perpendicular rotates the direction 90° counter-clockwise, so every
                            // tile bows to the same side of its path by travel × mult.
                            Vector2 bezierDirFixed = Vector2.Perpendicular(moveDirection);
                            tile.bezierControl += bezierDirFixed * expectedTravelLength * maxBezierControlOffsetMult;
                            break;
                        case BezierMode.Constrained:
                            // Picks a random point in a square of half-size travel/2 × mult,
                            // rotated by the angle to up; Vector2.Angle is unsigned (0–180°), so
                            // mirrored directions get the same rotation.
                            float randomX = Random.Range(-expectedTravelLength / 2 * maxBezierControlOffsetMult, expectedTravelLength / 2 * maxBezierControlOffsetMult);
                            float randomY = Random.Range(-expectedTravelLength / 2 * maxBezierControlOffsetMult, expectedTravelLength / 2 * maxBezierControlOffsetMult);


                            // Apply a rotation to match the direction of moveDirection
                            float angleRad = Vector2.Angle(moveDirection, Vector2.up) * Mathf.Deg2Rad;      // Rotate relative to Unity's up axis
                            Vector2 rotatedRandomOffset = new Vector2(
                                randomX * Mathf.Cos(angleRad) - randomY * Mathf.Sin(angleRad),
                                randomX * Mathf.Sin(angleRad) + randomY * Mathf.Cos(angleRad)
                            );

                            tile.bezierControl += rotatedRandomOffset;
                            break;
                    }
                }

                // A second pass is needed because normalising delays requires the min and max from
                // every tile.
                foreach (TileTransitionData tile in tiles)
                {
                    if (delayScalesAfterCoresBarriers)
                    {
                        float halfMaxDelay = maxDelay / 2;
                        if (tile.tile.data.type == Tiles.TileType.Barrier || tile.tile.data.type == Tiles.TileType.Core)
                        {
                            // If the curve gives 0..1 and maxDelay is 0.3, barriers and cores
                            // start within the first 0.15 s, while other tiles wait a random
                            // 0.15–0.3 s.
                            tile.timer = -delayCurve.Evaluate(Mathf.InverseLerp(minDelaySortValue, maxDelaySortValue, tile.delaySortValue)) * halfMaxDelay; // Start before 0
                        }
                        else
                        {
                            tile.timer = -Random.Range(halfMaxDelay, maxDelay);
                        }
                    }
                    else
                    {
                        // A sort value midway between min and max gives InverseLerp 0.5 and a
                        // delay of delayCurve(0.5) × maxDelay; if every value is equal,
                        // InverseLerp returns 0.
                        tile.timer = -delayCurve.Evaluate(Mathf.InverseLerp(minDelaySortValue, maxDelaySortValue, tile.delaySortValue)) * maxDelay; // Start before 0
                    }
                }
            }

            // The state is stored last, so LateUpdate acts on the freshly computed data from this
            // frame on.
            state = newState;
        }


        private void SetupStateUpdate()
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                // Reapplying each frame holds tiles at the captured pose while other code moves
                // them.
                tiles[i].transform.position = tiles[i].startPosition;
                tiles[i].transform.rotation = tiles[i].startRotation;

                if (state == TransitionState.PostSetup) { tiles[i].transform.localScale = tiles[i].startScale; }
            }
        }

        private void AnimatingStateUpdate()
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                TileTransitionData tile = tiles[i];

                // Store previous timer value
                float prevTimer = tile.timer;
                // prevTimer lets a tile that had already finished before this frame be skipped, so
                // its pose is not rewritten.
                tile.timer += Time.deltaTime;

                // Ensure animation starts at the correct time
                if (tile.timer < 0f || prevTimer >= duration) continue;


                // Clamp progress to ensure it never exceeds 1
                if (tile.timer > duration)
                {
                    // Clamping on the last frame makes the progress exactly movementCurve(1), the
                    // end of the tile's path.
                    tile.timer = duration;
                }

                // Eased movement & rotation
                float progress = movementCurve.Evaluate(tile.timer / duration);


                // Update position with Bézier curve
                tile.transform.position = GetBezierPoint(tile.startPosition, tile.bezierControl, tile.targetPosition, progress);


                // Update rotation
                tile.transform.rotation = Quaternion.Slerp(tile.startRotation, tile.targetRotation, progress);


                // True when x or y is unchanged, e.g. only a horizontal flip. Both axes then blend
                // over progress 0.375–0.625, since (p − 0.375) × 4 gives 0 at 0.375, 0.5 at 0.5
                // and 1 at 0.625. When both axes differ, y instead jumps at progress 0.5.
                if (tile.startScale.x == tile.targetScale.x || tile.startScale.y == tile.targetScale.y)
                {
                    // The y or the x value has changed
                    tile.transform.localScale = new Vector3(Mathf.Lerp(tile.startScale.x, tile.targetScale.x, Mathf.Clamp01((progress - 0.375f) * (0.5f / 0.125f))),
                                                            Mathf.Lerp(tile.startScale.y, tile.targetScale.y, Mathf.Clamp01((progress - 0.375f) * (0.5f / 0.125f))),
                                                            tile.originalLocalScale.z);
                }
                else
                {
                    // Both x and y have changed
                    tile.transform.localScale = new Vector3(Mathf.Lerp(tile.startScale.x, tile.targetScale.x, Mathf.Clamp01((progress - 0.375f) * (0.5f / 0.125f))),
                                                            progress > 0.5f ? tile.targetScale.y : tile.startScale.y,
                                                            tile.originalLocalScale.z);
                }
            }

            // Checked after the loop so the last tile's final frame has already run; only position
            // and rotation are snapped, not scale.
            if (isDone)
            {
                for (int i = 0; i < tiles.Length; i++)
                {
                    // Ensure final position is set
                    tiles[i].transform.position = tiles[i].targetPosition;
                    tiles[i].transform.rotation = tiles[i].targetRotation;
                }

                // None matches neither branch in SetState, so this only stops LateUpdate from
                // doing further work.
                SetState(TransitionState.None);
            }
        }


        // Function to calculate a point on a quadratic Bézier curve
        private Vector2 GetBezierPoint(Vector2 p0, Vector2 p1, Vector2 p2, float t)
        {
            // Clamping keeps a movementCurve that overshoots 0..1 from extrapolating past the
            // endpoints; t = 0.5 gives 0.25·p0 + 0.5·p1 + 0.25·p2.
            t = Mathf.Clamp01(t); // Ensure t stays within [0,1]
            float u = 1 - t;
            return (u * u * p0) + (2 * u * t * p1) + (t * t * p2);
        }
    }
}
