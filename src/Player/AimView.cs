/*
 * Previews an aimed move from an AimData: a line from start to end, a bounce arrow or a no-bounce
 * marker at the end, a marker at the start when nothing moves, and area-of-effect previews placed
 * by the AoE behavior. The line is either solid, as wide as twice the radius, or drawn with a
 * dotted material and starting one step in. ShowAim returns all pooled lines before it draws, so
 * only the current aim's lines stay visible. AoE previews are instantiated once and then recycled:
 * ClearAoe deactivates them and queues them for CreateAoePreview to reuse. Each ShowAim also
 * replaces followPoints with the start and end.
 */
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Player.Ability;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player
{
    public class AimData
    {
        public Vector2 start;
        public Vector2 end;
        public Vector2 startDir;
        public Vector2 endDir;
        public List<(Vector2, Vector2)> stepPoints;
        public float radius;
        public bool doesBounce;
        public bool doesGrind;
        /// <summary>
        /// Derived rather than stored: the aim counts as a hit whenever some travel distance is
        /// left over past the end point.
        /// </summary>
        public bool doesHit => remainingDist > 0;
        public float remainingDist;
        /// <summary>
        /// An exact vector comparison with no tolerance, so even a tiny offset counts as movement.
        /// </summary>
        public bool hasMovement => start != end;
        public AoeData aoeData;
        public bool isSolid;
        public bool isFullMovement;
        public PlayerAbilityProjectile projectileData;
        public PlayerAbility ability;
    }

    /// <summary>
    /// Caches the LineRenderer on its own object at Awake, so pooled lines can be set up without
    /// looking it up again.
    /// </summary>
    public class AimLine : MonoBehaviour
    {
        public LineRenderer line { get; private set; }

        void Awake()
        {
            line = GetComponent<LineRenderer>();
        }
    }

    public class AimView : MonoBehaviour
    {
        public LineRenderer remainderLine;
        public GameObject arrow;
        public GameObject noMoveDisplay;
        public GameObject noBounceDisplay;
        public Material solidMaterial;
        public Material dottedMaterialProjectile;
        public Material dottedMaterialAvatar;
        public PrefabPool linePool;

        /// <summary>
        /// Each new animation or ShowAim raises this value; ShowRemainderCo keeps the value it
        /// started with and stops once the two differ.
        /// </summary>
        private int animId;
        /// <summary>
        /// The last animated remainder end, kept so that an end within 0.01 of it does not restart
        /// the animation.
        /// </summary>
        private Vector2 remainderEndPos;
        public List<Vector3> followPoints { get; private set; }

        void OnDisable()
        {
            ClearAoe(true);
        }

        /// <summary>
        /// These two-element buffers are reused on every call instead of allocating new arrays for
        /// SetPositions.
        /// </summary>
        private Vector3[] remainderPoints = new Vector3[2];
        private Vector3[] points = new Vector3[2];

        public void ShowAim(AimData data, PlayerAbility ability)
        {
            linePool.DespawnAll();

            // When start equals end, dir becomes the zero vector and totalDist is 0, so every
            // drawn point collapses onto the start.
            Vector2 dir = (data.end - data.start).normalized;
            float totalDist = (data.end - data.start).magnitude;

            // With an unbounded segment length and a count of one, the loop draws a single segment
            // from segmentStart = 0 to segmentEnd = totalDist. So neither radius inset below
            // applies, and the line runs exactly from start to end.
            float segmentLength = float.MaxValue;
            var count = 1;
            var startCol = Color.white;
            if (data.isSolid)
            {
                for (int i = 0; i < count; ++i)
                {
                    float segmentStart = segmentLength * i;
                    float segmentEnd = Mathf.Min(segmentStart + segmentLength, totalDist);

                    if (segmentStart > 0) segmentStart += data.radius;
                    if (segmentEnd < totalDist) segmentEnd -= data.radius;
                    points[0] = data.start + dir * segmentStart;
                    points[1] = data.start + dir * segmentEnd;

                    var aimLine = linePool.Spawn<AimLine>();
                    var line = aimLine.line;
                    line.SetPositions(points);
                    line.sharedMaterial = solidMaterial;
                    // The width is twice the radius, so the line is as wide as the moving circle's
                    // diameter.
                    line.startWidth = data.radius * 2f;
                    line.endWidth = data.radius * 2f;
                }
            }
            else
            {
                // Starts the dotted line one step along the path, or at the end if the path is
                // shorter than a step; with stepSize 0.5 and totalDist 2 it starts 0.5 along dir.
                Vector2 firstPos = data.start + dir * Mathf.Min(GameSettings.I.stepSize, totalDist);

                points[0] = firstPos;
                points[1] = data.end;
                var aimLine = linePool.Spawn<AimLine>();
                var line = aimLine.line;
                line.SetPositions(points);
                // A projectile without a prefab gets the avatar material, and any other gets the
                // projectile material.
                line.sharedMaterial = data.projectileData.prefab == null ? dottedMaterialAvatar : dottedMaterialProjectile;
                line.startWidth = data.radius * 2f;
                line.endWidth = data.radius * 2f;
                line.startColor = startCol;
                line.endColor = startCol;
            }


            // Exactly one of the arrow and the no-bounce marker is shown, and both sit at the end;
            // the arrow points along endDir.
            arrow.SetActive(data.doesBounce);
            arrow.transform.position = data.end;
            arrow.transform.up = data.endDir;
            noBounceDisplay.SetActive(!data.doesBounce);
            noBounceDisplay.transform.position = data.end;

            // Previous previews are deactivated and queued first, so the cases below reuse them
            // instead of instantiating new ones.
            ClearAoe();
            if (data.aoeData != null)
            {
                switch (data.aoeData.behavior)
                {
                    case AoeBehavior.None:
                        break;
                    case AoeBehavior.FirstBounce or AoeBehavior.EveryBounce:
                        // Bounce-based previews appear only when the aim ends on a bounce or still
                        // has distance left.
                        if (data.doesBounce || data.doesHit)
                            CreateAoePreview(data.aoeData.prefab, data.end, data.startDir, data.aoeData.scale);
                        break;
                    case AoeBehavior.EndOfMove:
                        // An end-of-move preview needs a full-length move that does not end on a
                        // bounce.
                        if (!data.doesBounce && data.isFullMovement)
                            CreateAoePreview(data.aoeData.prefab, data.end, data.startDir, data.aoeData.scale);
                        break;
                    case AoeBehavior.StartOfMove:
                        CreateAoePreview(data.aoeData.prefab, data.start, data.startDir, data.aoeData.scale);
                        break;
                    case AoeBehavior.StepInterval or AoeBehavior.Constant:
                        int i = 0;
                        // A step at the end itself counts, within float rounding. With stepSize 1
                        // and totalDist 3.5, previews fall at steps 1, 2 and 3.
                        for (float step = GameSettings.I.stepSize; step <= totalDist + 0.01f; step += GameSettings.I.stepSize)
                        {
                            i++;
                            var interval = 0;
                            // The interval is read from the ability at each step; with no ability
                            // it stays 0, and every step then shows a preview.
                            if (data.aoeData.behavior == AoeBehavior.StepInterval) interval = ability == null ? 0 : data.aoeData.stepInterval.GetValue(ability.variableData, ability.isUpgraded);
                            // With interval 2 and the steps above, only i = 2 shows a preview,
                            // at step 2.
                            if (data.aoeData.behavior == AoeBehavior.Constant || interval <= 0 || i % interval == 0)
                                CreateAoePreview(data.aoeData.prefab, data.start + data.startDir * step, data.startDir, data.aoeData.scale);
                        }
                        break;
                    default:
                        Debug.LogWarning($"AOEBehavior {data.aoeData.behavior} unsupported");
                        break;
                }
            }

            remainderLine.enabled = false;
            if (remainderLine.enabled) StartCoroutine(ShowRemainderCo(data));
            else animId++;

            noMoveDisplay.transform.position = data.start;
            // Uses an exact comparison, the same test as hasMovement.
            noMoveDisplay.SetActive(data.start == data.end);

            // A new list is made on each call, so a caller still holding the old list keeps the
            // old points.
            followPoints = new List<Vector3>();
            followPoints.Add(data.start);
            followPoints.Add(data.end);

        }

        /// <summary>
        /// Animates the remainder line by moving its first point from data.end toward the extended
        /// end while the second point stays at data.end. The duration is 0.0001 per unit, so a
        /// length of 5 takes 0.0005 seconds and usually ends after a single frame.
        /// </summary>
        private IEnumerator<WaitForEndOfFrame> ShowRemainderCo(AimData data)
        {
            Vector2 end = data.end + data.endDir * data.remainingDist;
            if (VoHelp.IsClose(end, remainderEndPos, 0.01f)) yield break;
            animId++;
            var id = animId;
            remainderEndPos = end;

            remainderPoints[0] = data.end;
            remainderPoints[1] = data.end;
            remainderLine.SetPositions(remainderPoints);
            var showTime = 0.0001f * (end - data.end).magnitude;
            var t = 0f;
            while (t < showTime)
            {
                yield return null;
                // A different animId means a later ShowAim or animation has taken over, so this
                // run stops without snapping.
                if (id != animId) yield break;
                t += Time.deltaTime;
                var progress = Mathf.Clamp01(t / showTime);
                remainderPoints[0] = Vector2.Lerp(data.end, remainderEndPos, progress);
                remainderLine.SetPositions(remainderPoints);
            }
            // Snaps to the exact end, since the last frame may stop short of progress = 1.
            remainderPoints[0] = remainderEndPos;
            remainderLine.SetPositions(remainderPoints);
        }

        public void HideAim()
        {
            linePool.DespawnAll();
            arrow.SetActive(false);
            ClearAoe();
        }

        /// <summary>
        /// Every preview ever instantiated is kept here, while the queue below holds only those
        /// free for reuse; only ClearAoe refills the queue.
        /// </summary>
        private List<AreaOfEffect> allAoePreviews = new();
        private Queue<AreaOfEffect> inactiveAoePreviews = new();

        void CreateAoePreview(AreaOfEffect prefab, Vector2 position, Vector2 direction, float scale)
        {
            if (prefab == null) Debug.LogError("Trying to aim with an AOE, but the AOE prefab is null.");

            AreaOfEffect preview = null;

            // A new instance is made only when no deactivated preview is queued.
            if (inactiveAoePreviews.Count == 0)
            {
                preview = Instantiate(prefab);
                allAoePreviews.Add(preview);
            }
            else
                preview = inactiveAoePreviews.Dequeue();

            preview.ShowAsPreview();
            preview.transform.position = position;
            preview.transform.up = direction;
            preview.transform.localScale = Vector3.one * scale;

            preview.gameObject.SetActive(true);
        }

        void ClearAoe(bool destroy = false)
        {
            if (allAoePreviews.Count == 0) return;
            // The queue is emptied and then rebuilt from the full list, so each live preview is
            // queued exactly once.
            inactiveAoePreviews.Clear();

            foreach (AreaOfEffect aoe in allAoePreviews)
            {
                // A Unity object destroyed elsewhere compares equal to null, so it is skipped.
                if (aoe == null) continue;
                // OnDisable passes true here and destroys the previews instead of queueing them.
                if (destroy) { Destroy(aoe.gameObject); }
                else
                {
                    aoe.gameObject.SetActive(false);
                    inactiveAoePreviews.Enqueue(aoe);
                }
            }
        }
    }
}
