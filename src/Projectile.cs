using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker
{
    /// <summary>
    /// Moves a shot step by step. Each step bounces or grinds off walls, pierces damageable
    /// entities and reports through the callbacks. Each step waits a frame, and a shot ends when
    /// its steps run out, it hits the impact cap or it looks stuck.
    /// </summary>
    [RequireComponent(typeof(Entity))]
    public class Projectile : MonoBehaviour
    {
        public const float kRaycastFudge = 1.0f;

        [Header("Behaviour")]
        public ShootModifications shootModifications;
        public AimView aimViewPrefab;

        [Header("Gameplay")]
        public int startRadius = 50;

        [Header("Visuals")]
        public bool rotateTransform = true;
        [SortingLayer]
        public string defaultSortingLayer = "Avatar";

        [Header("Movement")]
        public float minSpeed = 100;
        public float maxSpeed = 50000;
        public float startSpeed = 5000;
        public float accelSpeed = 10000;
        public float decelRatio = 1;
        public float decelDist = 500;
        public float bounceSpeed = 5000;
        public float postMovePause = 0.2f;

        public float speedMultiplier { get; set; } = 1.0f;

        public Entity entity { get; private set; }
        public Entity shooter { get; private set; }
        public Player.Avatar avatar { get; private set; }
        public bool isAvatar => avatar != null;
        public Resources.Resource radius { get; private set; }
        public CollisionValue collision { get; private set; }

        public AimView aimView { get; private set; }

        public float movePerSecond { get; private set; }
        public Vector2 moveDir { get; set; }
        public int stepsMoved { get; private set; }
        public float distanceMoved { get; private set; }
        public float goalDistance { get; private set; }
        public MovePath movePath { get; private set; }

        public float totalDistance { get; set; }

        public bool isGrinding { get; private set; }
        public bool isBeingShot { get; private set; }
        public bool isAiming => aimData != null;

        public Vector2 aimTargetPos { get { return isAiming ? aimData.end : (Vector2)transform.position; } }

        // A list of impacts that will happen to this projectile throughout its travels
        private List<Records.ImpactRecord> impacts = new List<Records.ImpactRecord>();

        // The entities that this projectile has already pierced through
        private List<Entity> piercedEntities = new List<Entity>();

        // A non-serialized variable used to adjust how fast the projectile gets time 
        // in response to passing through a time modifier region. If we're higher than
        // this value, we’re passing through a region that speeds us up; lower than
        // this value, we’re passing through a region that slows us down.
        private float timePerSec = 1.0f;

        public AoeData aoeData { get; set; }
        private float grindTime;
        private bool isDestructionQueued;
        private float distanceActuallyMovedThisStep;
        private float moveDistanceRemainingThisStep;
        private Vector2? bounceDir;
        private int consecutiveFramesOfSuspiciousMovement;
        private float totalTime;

        private AimData aimData;

        // The number of steps this projectile will be able to take.
        public int stepsRemaining { get; set; }

        // A list of all currently active projectiles
        public static List<Projectile> allProjectiles = new List<Projectile>();
        private float projectileSpeedMultiplier => GameManager.I.projectileSpeed;

        // Max amount of Impacts that can occur for one projectile in one shot before terminating the shot early
        private static readonly int MAX_IMPACT_COUNT = 350;

        // Callbacks
        public AsyncCallback<Projectile> onStartMove = new AsyncCallback<Projectile>();
        public AsyncCallback<MovePath> onUpdate = new AsyncCallback<MovePath>();
        public AsyncCallback<Projectile, int, MovePath> onTakeStep = new AsyncCallback<Projectile, int, MovePath>();
        public AsyncCallback<Projectile, Entity, int> onPredictImpact = new AsyncCallback<Projectile, Entity, int>();
        public AsyncCallback<Projectile, Records.ImpactRecord, MovePath> onImpact = new AsyncCallback<Projectile, Records.ImpactRecord, MovePath>();
        public AsyncCallback<Projectile, MovePath> onGrindBegin = new AsyncCallback<Projectile, MovePath>();
        public AsyncCallback<Projectile, MovePath> onGrindEnd = new AsyncCallback<Projectile, MovePath>();
        public AsyncCallback<Projectile, Records.ImpactRecord, MovePath> onPierce = new AsyncCallback<Projectile, Records.ImpactRecord, MovePath>();
        public AsyncCallback<Projectile, MovePath> onEndMove = new AsyncCallback<Projectile, MovePath>();
        public AsyncCallback<AimData> onAim = new AsyncCallback<AimData>();
        public AsyncCallback onStopAiming = new AsyncCallback();
        public AsyncCallback<Projectile, AreaOfEffect> onAoeSpawn = new AsyncCallback<Projectile, AreaOfEffect>();
        public AsyncCallback<Projectile, List<Entity>> onAoeOverlap = new AsyncCallback<Projectile, List<Entity>>();

        // Initialization before the projectile starts to move
        private void Awake()
        {
            entity = GetComponent<Entity>();
            avatar = GetComponent<Player.Avatar>();
            radius = new Resources.Resource(startRadius);
            collision = new CollisionValue();
            collision.AddModifier(GameSettings.I.baseCollision);
        }

        private void OnDestroy()
        {
            Debug.Log($"Destroying projectile \"{GetName()}\"");
        }

        private void OnEnable()
        {
            allProjectiles.Add(this);
        }

        /// <summary>
        /// Unity cannot await OnDisable, so it is async void. StopAiming runs without blocking the
        /// disable.
        /// </summary>
        private async void OnDisable()
        {
            Debug.Log($"Disabling projectile \"{GetName()}\"");
            allProjectiles.Remove(this);

            await StopAiming();
        }

        public async Task Aim(Vector2 direction, PlayerAbilityProjectile projectileData, PlayerAbility ability = null)
        {
            if (aimView == null)
            {
                aimView = Instantiate(aimViewPrefab);
            }

            // Local distance for the preview only. The field totalDistance is set when the shot
            // starts.
            float totalDistance = stepsRemaining * GameSettings.I.stepSize;

            float startAngle = VoHelp2D.GetAngle(direction);
            startAngle += shootModifications.angleOffset;
            direction = VoHelp2D.GetVector(startAngle);

            if (aimData == null)
            {
                aimData = new AimData
                {
                    ability = ability
                };
            }
            aimData.start = transform.position;
            aimData.startDir = direction;

            Vector2 origin = transform.position;
            // Two parallel rays at the projectile's left and right edges find which edge meets a
            // surface first.
            Vector2 radiusOffset = Vector2.Perpendicular(direction) * radius.amount;
            RaycastHit2D earliestHit = new RaycastHit2D();

            // Check if the projectile will collide with anything during its flight path
            RaycastHit2D hit1 = Physics2D.Raycast(origin + radiusOffset, direction, totalDistance, collision.layerMask);
            RaycastHit2D hit2 = Physics2D.Raycast(origin - radiusOffset, direction, totalDistance, collision.layerMask);

            // Keeps the edge whose ray hit nearer. For the right edge, the offset is flipped so
            // the code below backs off from the correct side.
            if (hit1 && hit1.distance < hit2.distance)
            {
                earliestHit = hit1;
            }
            else if (hit2 && hit2.distance < hit1.distance)
            {
                radiusOffset = -radiusOffset;
                earliestHit = hit2;
            }

            RaycastHit2D finalHit = new RaycastHit2D();
            if (earliestHit)
            {
                // Backs the circle-cast up by 30% of the edge hit distance from the hit point. The
                // circle then starts clear of the surface and lands on it.
                float maxRadius = earliestHit.distance * 0.3f;
                finalHit = Physics2D.CircleCast(earliestHit.point - radiusOffset - direction * maxRadius, radius.amount, direction, maxRadius, collision.layerMask);
            }
            else
            {
                // Neither edge ray hit, so a full circle-cast along the path is the last check.
                finalHit = Raycast(direction, totalDistance, collision.layerMask);
            }

            if (finalHit)
            {
                var hitTile = finalHit.collider.GetComponent<Beasts.Tiles.Tile>();

                // Calculate the line we would bounce off of, in order from left-most to right-most
                Vector2 perpendicular = new Vector2(-finalHit.normal.y, finalHit.normal.x);
                if (Vector2.Dot(direction, perpendicular) < 0)
                {
                    perpendicular *= -1;
                }

                // If the surface is grindable, we're colliding with the whole side of the 
                // tile, and this ability supports grinding, make a grinding impact
                aimData.doesGrind = hitTile && hitTile.data.isGrindable && Vector2.Angle(direction, perpendicular) < Constants.MAX_GRIND_ANGLE;

                if (aimData.doesGrind)
                {
                    aimData.endDir = perpendicular * direction.magnitude;
                }
                else
                {
                    // Snap to the closest 90-degree angle to the bounce angle
                    aimData.endDir = GameManager.BounceAndSnapVectorOffOfSurface(direction, finalHit.normal);
                }
                aimData.doesBounce = projectileData.doesBounce;
                aimData.isFullMovement = !aimData.doesBounce;

                // Same normal push-out used in flight, so the preview end matches where a real
                // bounce parks the projectile.
                aimData.end = finalHit.centroid + finalHit.normal * kRaycastFudge;

                // Calculate how much distance would be left over if we bounced off of this surface.
                // Measured from the origin, since the backed-up circle cast starts near the wall.
                aimData.remainingDist = totalDistance - (finalHit.centroid - origin).magnitude;
            }
            else
            {
                aimData.doesBounce = false;
                aimData.isFullMovement = true;
                aimData.endDir = direction;
                aimData.end = aimData.start + direction * totalDistance;
                aimData.remainingDist = 0;
            }

            // A dazed avatar's preview never shows a bounce, for any projectile.
            if (FightManager.I.avatar.isDazed)
            {
                aimData.doesBounce = false;
            }

            aimData.radius = radius.amount;
            aimData.aoeData = aoeData;
            aimData.projectileData = projectileData;
            aimView.ShowAim(aimData, ability);

            await onAim.Invoke(aimData);
        }

        public async Task StopAiming()
        {
            if (aimView != null)
            {
                Destroy(aimView.gameObject);
                aimView = null;
            }
            // onStopAiming only fires when an aim was active, so repeated calls do not fire it
            // twice.
            if (aimData != null)
            {
                aimData = null;
                await InvokeOnStopAiming();
            }
        }

        private async Task InvokeOnStopAiming()
        {
            await onStopAiming.Invoke();
            CheckIfProjectileHasBeenDestroyed("after aiming");
        }

        public void ResetStepsRemaining(int newRemaining)
        {
            // Resyncs the distance to the last whole step reached, dropping any partial progress,
            // before new steps are granted.
            distanceMoved = stepsMoved * GameSettings.I.stepSize;
            stepsRemaining = newRemaining;
        }

        public async Task Shoot(Entity shooter, float timeFactor = 1,
                                PlayerAbility ability = null)
        {
            CheckForMissingAimData();

            // A shot with no movement ends here, before projectile data is required. A StartOfMove
            // AoE still flashes in the aimed direction.
            if (await CheckForNoMovement())
            {
                return;
            }

            CheckForMissingProjectileData();

            StartShootingProjectile(shooter);

            // Read before StopAiming, which clears aimData.
            Vector2 startDir = aimData.startDir;
            bool moveToAboveLayer = aimData.projectileData.moveToAboveLayer;

            await StopAiming();
            await PauseBeforeShooting();
            InitializeMovementVariables(startDir);
            AreaOfEffect constantAoe = await InitializeAreaOfEffect();

            // Visually rotate the projectile
            if (rotateTransform)
            {
                transform.right = moveDir;
            }

            // Clear out the pierce list
            piercedEntities.Clear();

            // Invoke
            await InvokeStartMove();

            // Move the sorting layer of the projectile above the sorting layer of
            // the layer the projectile will be passing through
            AdjustSortingLayerBeforeMovement(moveToAboveLayer);

            // This allows the projectile to flow through regions that augment time, and to
            // be indifferent to regions that stop time.
            // Flow through regions that speed up time are done so by overriding this value
            timePerSec = GameSettings.I.secondsPerSecond * timeFactor;

            // Move the projectile step by step
            while (stepsRemaining > 0)
            {
                CheckIfProjectileHasBeenDestroyed("while advancing forward another step");

                PrepForStepOfMovement();

                // Take a functionally infinite number of tries to move its entire distance
                // while it's possible to make progress
                for (int moveAttemptsLeft = 25;
                     moveDistanceRemainingThisStep > 0 && moveAttemptsLeft-- > 0;
                     /* Careful: loop increments moveAttemptsLeft */)
                {
                    Vector3 startPosition = transform.position;
                    Vector2 startDirection = moveDir;

                    // Attempt to bounce or grind if we'd hit something
                    if (await PerformBounceCheck())
                    {
                    }
                    // Attempt to damage/destroy if we'd hit something
                    else if (await PerformPierceCheck())
                    {
                    }
                    // The line is clear, so just use up the rest of the movement
                    else
                    {
                        UseUpRemainingMovement();
                    }

                    await CheckForEndOfGrind();

                    // Add basic position once
                    movePath.AddPosition(transform.position, totalTime);

                    // Move towards the hit object but stop once we hit something, if we'd hit
                    // something
                    await PerformMovement(startPosition, startDirection, ability);
                }

                CheckForSuspiciousMovement();

                // Update area-of-effect handler, if present
                if (constantAoe != null)
                {
                    await constantAoe.UpdateOverlap();
                }

                // Process collision events
                await ProcessImpacts();

                // Update this projectile's projectile path
                await InvokeOnUpdate();

                // Pause briefly before taking another step
                await PauseAfterStepOfMovement();

                // Break out of movement if there's too many impacts for this move
                if (movePath != null && movePath.impacts != null && movePath.impacts.Count > MAX_IMPACT_COUNT)
                {
                    stepsRemaining = 0;
                    Debug.Log($"Ending projectile movement early due to reaching max impact count of {MAX_IMPACT_COUNT}");
                    break;
                }
            } // End of movement

            CheckIfProjectileHasBeenDestroyed("after finishing movement");
            await CompleteMovement(constantAoe);
            await TriggerAoEAtEndOfMovement();

            // Make the projectile render behind what it had been above
            AdjustSortingLayerAfterMovement(moveToAboveLayer);

            await InvokeEndMove();

            FinishShootingProjectile();
        }

        private string GetName()
        {
            try
            {
                return $"{name} {gameObject.GetInstanceID()}";
            }
            catch
            {
                return "???";
            }
        }

        private void CheckForMissingAimData()
        {
            if (aimData == null)
            {
                throw new ProjectileException($"Trying to shoot projectile \"{GetName()}\" without aiming first");
            }
        }

        private void CheckForMissingProjectileData()
        {
            if (aimData.projectileData == null)
            {
                throw new ProjectileException($"Aim data is missing projectile data for projectile \"{GetName()}\"");
            }
        }

        private async Task<bool> CheckForNoMovement()
        {
            if (aimData != null && !aimData.hasMovement)
            {
                Vector2 aoeDir = aimData.startDir;
                await StopAiming();
                if (aoeData != null && aoeData.behavior == AoeBehavior.StartOfMove)
                {
                    await FlashAoe(transform.position, aoeDir);
                }
                Debug.Log($"Done shooting projectile \"{GetName()}\" early since it has no movement");
                return true;
            }
            return false;
        }

        private void StartShootingProjectile(Entity shooter)
        {
            Debug.Log($"Shooting projectile \"{GetName()}\"");
            isBeingShot = true;

            totalTime = 0;
            this.shooter = shooter;
            // A stored bounce direction only exists when the aim predicted a bounce.
            bounceDir = aimData.doesBounce ? aimData.endDir : (Vector2?)null;
        }

        private async Task PauseBeforeShooting()
        {
            // Add a brief movement beforehand, if the ability specifies one.
            // This is useful for visually sequencing an ability bouncing around,
            // instead of looking like an immediate click and launch
            await Await.Seconds(shootModifications?.delay ?? 0);
            CheckIfProjectileHasBeenDestroyed("after pausing for a brief movement before actually beginning to travel");
        }

        private void InitializeMovementVariables(Vector2 startDir)
        {
            totalDistance = stepsRemaining * GameSettings.I.stepSize;
            stepsMoved = 0;
            distanceMoved = 0;
            // The path starts with the launch position so it has a first point before any
            // movement.
            movePath = new MovePath(transform.position, startDir);
            movePath.AddPosition(transform.position, totalTime);

            movePerSecond = startSpeed;
            moveDir = startDir;

            consecutiveFramesOfSuspiciousMovement = 0;
        }

        private async Task<AreaOfEffect> InitializeAreaOfEffect()
        {
            if (aoeData != null)
            {
                if (aoeData.behavior == AoeBehavior.Constant)
                {
                    AreaOfEffect areaOfEffect = Instantiate(aoeData.prefab);
                    areaOfEffect.transform.position = transform.position;
                    // The constant AoE is parented to the projectile, so it travels with it and is
                    // destroyed in CompleteMovement.
                    areaOfEffect.transform.up = moveDir;
                    areaOfEffect.transform.localScale = Vector3.one * aoeData.scale;
                    areaOfEffect.transform.SetParent(transform);
                    areaOfEffect.onAddEntities += OnAoeOverlap;
                    areaOfEffect.isConstant = true;

                    areaOfEffect.ShowAsConstant();

                    return areaOfEffect;
                }
                else if (aoeData.behavior == AoeBehavior.StartOfMove)
                {
                    await FlashAoe(transform.position, moveDir);
                    CheckIfProjectileHasBeenDestroyed("after initializing area of effect");
                }
            }

            return null;
        }

        private async Task InvokeStartMove()
        {
            await onStartMove.Invoke(this);
            CheckIfProjectileHasBeenDestroyed("after invoking onStartMove");
        }

        private void AdjustSortingLayerBeforeMovement(bool moveToAboveLayer)
        {
            if (moveToAboveLayer)
            {
                gameObject.SetSortingLayer("Above");
            }
        }

        private void PrepForStepOfMovement()
        {
            // Update the speed that we'll be moving at by scaling it with the current
            // amount of time that we flow by. If our movespeed is 50 and we only flow
            // with time 25%, we'll only move by 12.5 in that amount of time. When we're
            // in regions that slow us down, time scales down, and when we're in regions
            // that speed up, time scales up.
            timePerSec += GameSettings.I.secondsSpeedUp * World.deltaTime;
            // Time scales speed. Example: deltaTime 0.02, timePerSec 0.5 and a multiplier of 1
            // give timeStep 0.01. At 5000 per second that is 50 units this frame, not 100.
            float timeStep = World.deltaTime * timePerSec * projectileSpeedMultiplier;
            // Speed grows every frame. It drops back only when an impact resets it to bounceSpeed.
            // minSpeed and maxSpeed are not applied here.
            movePerSecond += accelSpeed * timeStep;
            totalTime += World.deltaTime;

            // Visually rotate the projectile
            if (rotateTransform)
            {
                transform.right = moveDir;
            }

            float remainingDistance = totalDistance - distanceMoved;
            // Caps the step at what is left plus 1. The step-boundary test is strict, so the extra
            // unit lets the final boundary be crossed and stepsRemaining reach 0. The ending loop
            // does not depend on float rounding.
            moveDistanceRemainingThisStep = Mathf.Min(movePerSecond * timeStep * speedMultiplier, remainingDistance + 1f);
            distanceActuallyMovedThisStep = 0;
            impacts.Clear();
        }

        private async Task<bool> PerformBounceCheck()
        {
            // Check if any objects block this projectile's path
            RaycastHit2D bounceOrGrindRaycast = Raycast(moveDir, moveDistanceRemainingThisStep, collision.layerMask);

            // If so, move up to them and bounce
            if (bounceOrGrindRaycast)
            {
                Entity entity = bounceOrGrindRaycast.collider.GetComponent<Entity>();
                var hitTile = bounceOrGrindRaycast.collider.GetComponent<Beasts.Tiles.Tile>();

                float distanceToCollision = (bounceOrGrindRaycast.centroid - (Vector2)transform.position).magnitude;

                Vector2 perpendicular = new Vector2(-bounceOrGrindRaycast.normal.y, bounceOrGrindRaycast.normal.x);

                // Make sure the perpendicular is in the same direction as the move direction
                if (Vector2.Dot(moveDir, perpendicular) < 0)
                {
                    perpendicular *= -1;
                }

                // If the surface is grindable, we're colliding with the whole side of the 
                // tile, and we're moving at a time, make a grinding impact
                bool isGrindingImpact = hitTile && hitTile.data.isGrindable &&
                                        Vector2.Angle(moveDir, perpendicular) < Constants.MAX_GRIND_ANGLE;

                var oldDir = moveDir;

                if (isGrindingImpact)
                {
                    if (!isGrinding)
                    {
                        isGrinding = true;
                        await onGrindBegin.Invoke(this, movePath);
                        CheckIfProjectileHasBeenDestroyed("after invoking onGrindBegin");
                    }

                    grindTime = Time.time;

                    distanceActuallyMovedThisStep += distanceToCollision;
                    moveDistanceRemainingThisStep -= distanceToCollision;
                    // Grinding redirects the move along the wall but keeps the rest of the step's
                    // distance. A bounce uses up the whole step instead.
                    moveDir = perpendicular * moveDir.magnitude;
                }
                else
                {
                    if (isGrinding)
                    {
                        await onGrindEnd.Invoke(this, movePath);
                        CheckIfProjectileHasBeenDestroyed("after invoking onGrindEnd (due to hitting a non-grindable surface)");
                        isGrinding = false;
                    }

                    distanceActuallyMovedThisStep += distanceToCollision;
                    // A bounce ends this step's movement at the wall. The new direction takes
                    // effect from the next step.
                    moveDistanceRemainingThisStep = 0;

                    // Reverse this projectile's travel direction during movement
                    moveDir = (movePath.bounceCount == 0 &&
                                  bounceDir != null &&
                                  bounceDir.Value != oldDir)
                              ?
                              (Vector2)bounceDir
                              :
                              GameManager.BounceAndSnapVectorOffOfSurface(moveDir, bounceOrGrindRaycast.normal);
                }

                // Parks the projectile at the cast centroid, pushed out along the normal by
                // kRaycastFudge. The next circle-cast then starts outside the collider instead of
                // hitting it again at zero distance.
                transform.position = bounceOrGrindRaycast.centroid + bounceOrGrindRaycast.normal * kRaycastFudge;

                // If we're not grinding, add an impact for this.
                if (!isGrinding)
                {
                    var impact = new Records.ImpactRecord(this, transform.position,
                                                          oldDir, moveDir, bounceOrGrindRaycast.normal,
                                                          1, false, isGrindingImpact, false);
                    impact.didHitArena = bounceOrGrindRaycast.collider.CompareTag("Arena");
                    impact.AddEntity(entity);
                    impacts.Add(impact);
                }

                // Stop this frame's movement at the boundary of what we just collided with
                return true;
            }

            return false;
        }

        private async Task<bool> PerformPierceCheck()
        {
            // Double-check that nothing in our path also exists in the damage collision mask.
            // If there is, this is a valid type of hit, and we should break stuff
            if (Raycast(moveDir, moveDistanceRemainingThisStep, GameSettings.I.damageCollisionMask))
            {
                // Do a circle-cast out at the end of this movement frame's smallest unit
                // to gather all the things that we're interacting with once we've moved
                RaycastHit2D[] raycastHits = new RaycastHit2D[16];
                ContactFilter2D filter = new ContactFilter2D();
                filter.SetLayerMask(GameSettings.I.damageCollisionMask);

                List<Entity> hitEntities = new List<Entity>();
                bool didHitArena = false;

                int hitCount = Physics2D.CircleCast(transform.position,
                                                    radius.amount, moveDir,
                                                    filter, raycastHits,
                                                    moveDistanceRemainingThisStep);

                // Collect the hit entities
                for (int i = 0; i < hitCount && i < raycastHits.Length; i++)
                {
                    var entity = raycastHits[i].collider.GetComponent<Entity>();
                    if (entity != null && !hitEntities.Contains(entity))
                    {
                        hitEntities.Add(entity);
                    }

                    if (raycastHits[i].collider.CompareTag("Arena"))
                    {
                        didHitArena = true;
                    }
                }

                // Piercing does not stop the projectile. It moves the full remaining distance
                // through what it hit.
                transform.position += (Vector3)moveDir * moveDistanceRemainingThisStep;
                distanceActuallyMovedThisStep += moveDistanceRemainingThisStep;
                moveDistanceRemainingThisStep = 0;

                Records.ImpactRecord newImpact = new Records.ImpactRecord(
                    this, transform.position,
                    moveDir, moveDir, -moveDir,
                    hitCount, true, false, false);

                newImpact.didHitArena = didHitArena;

                // Collect hits into the previous list, and collect new pierces
                var newPierceList = new List<Entity>();
                foreach (var hitEntity in hitEntities)
                {
                    newPierceList.Add(hitEntity);

                    bool isNewPierce = true;
                    foreach (var pierceEntity in piercedEntities)
                    {
                        // An entity linked to one already pierced counts as the same target.
                        // Staying inside a body, or touching its linked parts, does not raise a
                        // fresh impact.
                        if (Entity.IsLinked(pierceEntity, hitEntity))
                        {
                            isNewPierce = false;
                            break;
                        }
                    }
                    if (isNewPierce)
                    {
                        newImpact.AddEntity(hitEntity);
                    }
                }
                // The list is replaced with this cast's hits. An entity the projectile has fully
                // left can be hit again as new later.
                piercedEntities = newPierceList;

                // Add an impact for the hit entities, if we hit any
                if (newImpact.hitEntities.Count > 0)
                {
                    impacts.Add(newImpact);
                }

                // Stop after passing through entities
                return true;
            }

            return false;
        }

        private void UseUpRemainingMovement()
        {
            transform.position += (Vector3)moveDir * moveDistanceRemainingThisStep;
            distanceActuallyMovedThisStep += moveDistanceRemainingThisStep;
            moveDistanceRemainingThisStep = 0;

            // Cancel out any pierced entities once we start traveling again
            if (piercedEntities.Count > 0)
            {
                piercedEntities.Clear();
            }
        }

        private async Task CheckForEndOfGrind()
        {
            // Stop the grind if we're aren't colliding for a certain
            // number of frames
            if (isGrinding && Time.time > grindTime + Constants.GRIND_TIME_THRESHOLD)
            {
                await InvokeGrindEnd();
                CheckIfProjectileHasBeenDestroyed("after invoking onGrindEnd (due to reaching time threshold)");
                isGrinding = false;
            }
        }

        private async Task InvokeGrindEnd()
        {
            await onGrindEnd.Invoke(this, movePath);
        }

        private async Task PerformMovement(Vector3 startPosition, Vector2 startDirection, PlayerAbility ability)
        {
            Vector3 endPosition = transform.position;
            Vector2 endDirection = moveDir;

            float distanceMovedThisPartialStep = (endPosition - startPosition).magnitude;
            float moveDistanceLeftToProcess = distanceMovedThisPartialStep;
            // Splits this partial move into whole steps. Each boundary crossed fires the step
            // callbacks at the point where it was crossed. Example with stepSize 100:
            // distanceMoved 250, stepsMoved 2 and a 180 move cross 300 and 400. The loop stops at
            // 500, and distanceMoved ends at 430. The test is strict, so landing exactly on a
            // boundary does not count it yet.
            while ((stepsMoved + 1) * GameSettings.I.stepSize < distanceMoved + moveDistanceLeftToProcess)
            {
                stepsMoved++;
                stepsRemaining--;

                // Distance from the running total to the boundary just crossed. In the example it
                // is 50 for the first boundary, then 100 for the second.
                float distanceSinceLastStep = stepsMoved * GameSettings.I.stepSize - distanceMoved;
                distanceMoved += distanceSinceLastStep;

                moveDistanceLeftToProcess -= distanceSinceLastStep;
                // Places the projectile at the boundary by interpolating along the straight
                // start-to-end segment. For a 180 move with 130 left, it sits 50/180 of the way
                // along.
                transform.position = startPosition +
                                     (endPosition - startPosition) *
                                     (1 - moveDistanceLeftToProcess / distanceMovedThisPartialStep);


                // Step callbacks see the direction from before any bounce in this partial move.
                // The post-bounce direction is restored after the loop.
                moveDir = startDirection;

                // Instantiate the area-of-effect, if we moved a certain number of steps
                if (aoeData != null && aoeData.behavior == AoeBehavior.StepInterval)
                {
                    int interval = ability == null ? 0 : aoeData.stepInterval.GetValue(ability.variableData, ability.isUpgraded);
                    if (interval > 0 && stepsMoved % interval == 0)
                    {
                        await FlashAoe(transform.position, moveDir);
                        CheckIfProjectileHasBeenDestroyed("after flashing AoE that occurs after a certain number of steps");
                    }
                }

                // Deal damage to entities that this ability pierces through.
                // Beware, the entire size of the projectile must be irrelevant of which collider tiles we can pierce.
                foreach (var piercedEntity in piercedEntities)
                {
                    await HandlePiercedEntity(piercedEntity);
                }

                // Invoke a step
                await onTakeStep.Invoke(this, stepsMoved, movePath);
                CheckIfProjectileHasBeenDestroyed("after invoking onTakeStep");

                // Collect raycast for anything that we'll hit
                RaycastHit2D predictHit = Raycast(moveDir, 10000, GameSettings.I.damageCollisionMask);
                if (predictHit)
                {
                    Entity entity = predictHit.collider.GetComponent<Entity>();
                    // Steps until the predicted hit, rounded to the nearest whole step. Example:
                    // 340 units away with stepSize 100 gives 3.
                    int stepsNeeded = Mathf.RoundToInt((((Vector2)transform.position - predictHit.centroid).magnitude / GameSettings.I.stepSize));

                    await onPredictImpact?.Invoke(this, entity, stepsNeeded);
                    CheckIfProjectileHasBeenDestroyed("after invoking onPredictImpact");
                }


            }
            // Carries the leftover part of the move past the last boundary, so the next partial
            // move continues counting from it.
            distanceMoved += moveDistanceLeftToProcess;
            transform.position = endPosition;
            moveDir = endDirection;
        }

        private async Task HandlePiercedEntity(Entity piercedEntity)
        {
            // Add to our list of entities that we've already gone through, and see
            // if it's in range
            if (piercedEntity.TryGetComponent<Collider2D>(out var collider) && collider.OverlapPoint(transform.position))
            {
                // Add a pierce impact
                Records.ImpactRecord prevPierceImpact = null;

                // Search previous impacts to see if any hit this enemy
                for (int i = movePath.impacts.Count - 1; i >= 0; i--)
                {
                    Records.ImpactRecord impact = movePath.impacts[i];
                    if (impact.isPierce && impact.hitEntities.Contains(piercedEntity))
                    {
                        // Copy the prior record
                        prevPierceImpact = new Records.ImpactRecord(impact.projectile,
                                                                    transform.position,
                                                                    impact.preImpactDir,
                                                                    impact.postImpactDir,
                                                                    impact.normalDir,
                                                                    impact.numObjectsHit,
                                                                    impact.isPierce,
                                                                    impact.isGrind,
                                                                    impact.isAreaOfEffect);
                        prevPierceImpact.hitEntities.AddRange(impact.hitEntities);
                        break;
                    }
                }

                // Invoke a pierce callback
                if (prevPierceImpact != null)
                {
                    await InvokeOnPierce(prevPierceImpact);
                    CheckIfProjectileHasBeenDestroyed("after invoking onPierce");
                }
            }
        }

        private async Task InvokeOnPierce(Records.ImpactRecord pierceImpact)
        {
            await onPierce.Invoke(this, pierceImpact, movePath);
        }

        private void CheckForSuspiciousMovement()
        {
            // We might be stuck in an infinite loop somehow. Check if we've recorded 10 frames in a row
            // of terrible movement to get out of this collider
            if (distanceActuallyMovedThisStep < 0.01f && impacts.Count > 0)
            {
                consecutiveFramesOfSuspiciousMovement++;
            }
            else
            {
                consecutiveFramesOfSuspiciousMovement = 0;
            }

            if (consecutiveFramesOfSuspiciousMovement > 10)
            {
                Debug.LogWarning($"Ending the movement of projectile {GetName()} early because it seems to be stuck");
                stepsRemaining = 0;
            }
        }

        private async Task ProcessImpacts()
        {
            // Check for collision events
            foreach (var impact in impacts)
            {
                await ProcessImpact(impact);
            }
        }

        private async Task ProcessImpact(Records.ImpactRecord impact)
        {
            // Add the impact
            movePath.AddImpact(impact);

            // Callback for impact event
            if (aoeData != null)
            {
                // FirstBounce fires only when this is the very first impact recorded on the path.
                // That first impact may be a pierce, not only a bounce.
                bool isFirstBounceTrigger = aoeData.behavior == AoeBehavior.FirstBounce && movePath.impacts.Count == 1;
                if (aoeData.behavior == AoeBehavior.EveryBounce ||
                    isFirstBounceTrigger)
                {
                    await FlashAoe(impact);
                    CheckIfProjectileHasBeenDestroyed("after flashing AoE due to impact");
                }
            }

            await onImpact.Invoke(this, impact, movePath);
            CheckIfProjectileHasBeenDestroyed("after invoking onImpact");

            // Callback for hitting entities
            foreach (var entity in impact.hitEntities)
            {
                await entity.Impact(impact);
                CheckIfProjectileHasBeenDestroyed("after impacting a hit entity");
            }

            // Reset projectile speed
            if (impact.isBounce || impact.isGrind)
            {
                // Bounces and grinds reset speed to bounceSpeed. Acceleration then builds it up
                // again from there.
                movePerSecond = bounceSpeed;
            }
        }

        private async Task InvokeOnUpdate()
        {
            await onUpdate.Invoke(movePath);
            CheckIfProjectileHasBeenDestroyed("after invoking onUpdate");
        }

        private async Task PauseAfterStepOfMovement()
        {
            // Pause just a brief moment before the next frame or turn
            await Await.NextUpdate();
            CheckIfProjectileHasBeenDestroyed("after waiting a frame");
        }

        private async Task CompleteMovement(AreaOfEffect constantAoe)
        {
            // Clean up the AOE, if it was constant
            if (constantAoe != null)
            {
                Destroy(constantAoe.gameObject);
            }

            // Mark the end of the project path
            movePath.Complete(transform.position, moveDir);

            // Pause before finishing
            await Await.Seconds(postMovePause);
            CheckIfProjectileHasBeenDestroyed("after pausing for a brief moment after finishing movement");
        }

        private async Task TriggerAoEAtEndOfMovement()
        {
            if (aoeData != null && aoeData.behavior == AoeBehavior.EndOfMove)
            {
                Vector2 dir = moveDir;
                // Uses the last segment of the path rather than moveDir. After a final bounce,
                // moveDir already points away from the wall.
                if (movePath.history.Count >= 2)
                {
                    var count = movePath.history.Count;
                    var lastSegment = movePath.history[count - 1].position - movePath.history[count - 2].position;
                    dir = lastSegment.normalized;
                }
                await FlashAoe(transform.position, dir);
                CheckIfProjectileHasBeenDestroyed("after flashing AoE at end of movement");
            }
        }

        private void AdjustSortingLayerAfterMovement(bool moveToAboveLayer)
        {
            if (moveToAboveLayer)
            {
                gameObject.SetSortingLayer("Avatar");
            }
        }

        private async Task InvokeEndMove()
        {
            await onEndMove.Invoke(this, movePath);
            CheckIfProjectileHasBeenDestroyed("after invoking onEndMove");
        }

        private void FinishShootingProjectile()
        {
            Debug.Log($"Done shooting projectile \"{GetName()}\"");
            isBeingShot = false;

            if (isDestructionQueued)
            {
                Debug.Log($"Destroying projectile \"{GetName()}\" now that it's finished being shot (and was queued for destruction)");
                Destroy(gameObject);
            }
        }

        public void QueueDestruction(bool terminateMovement = false)
        {
            // Guards against calls on an already destroyed projectile, which Unity reports as
            // null.
            if (this == null)
            {
                return;
            }

            // Destroying mid-shot would break the running Shoot loop, so it is deferred to
            // FinishShootingProjectile. terminateMovement also zeroes the remaining steps so the
            // loop ends soon.
            if (isBeingShot)
            {
                Debug.Log($"Queuing projectile \"{GetName()}\" for destruction");
                isDestructionQueued = true;
                if (terminateMovement)
                {
                    Stop();
                }
            }
            else
            {
                Debug.Log($"Destroying projectile \"{GetName()}\" immediately since it isn't being shot");
                Destroy(gameObject);
            }
        }

        public async Task FlashAoe(Records.ImpactRecord impact)
        {
            await FlashAoe(impact.pos, impact.preImpactDir, impact);
        }

        public async Task FlashAoe(AreaOfEffect prefab, Records.ImpactRecord impact)
        {
            // Falls back to scale 1 when there is no AoE data.
            await FlashAoe(prefab, impact.pos, impact.preImpactDir, aoeData?.scale ?? 1, impact);
        }

        public async Task FlashAoe(Vector3 position, Vector3 direction, Records.ImpactRecord impact = null)
        {
            if (aoeData == null || aoeData.prefab == null) { return; }
            await FlashAoe(aoeData.prefab, position, direction, aoeData.scale, impact);
        }

        public async Task FlashAoe(AreaOfEffect prefab, Vector3 position, Vector3 direction, float scale, Records.ImpactRecord impact = null)
        {
            // Under the hood, this boils down to one prefab triggering another
            var aoe = Instantiate(prefab);

            aoe.impact = impact;
            aoe.transform.position = position;
            aoe.transform.up = direction;
            aoe.transform.localScale = Vector3.one * scale;

            // Callback
            await onAoeSpawn?.Invoke(this, aoe);

            // Collect callbacks
            aoe.onAddEntities += OnAoeOverlap;

            // Play vfx
            await aoe.FlashAndDie();
        }

        private async Task OnAoeOverlap(List<Entity> aoeOverlaps)
        {
            await onAoeOverlap?.Invoke(this, aoeOverlaps);
        }

        public void Stop()
        {
            stepsRemaining = 0;
        }

        private RaycastHit2D Raycast(Vector2 vector, LayerMask collisionMask)
        {
            return Raycast(vector.normalized, vector.magnitude, collisionMask);
        }

        private RaycastHit2D Raycast(Vector2 direction, float distance, LayerMask collisionMask)
        {
            return Physics2D.CircleCast(transform.position, radius.amount, direction, distance, collisionMask);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, startRadius);
        }

        [Serializable]
        public class ShootModifications
        {
            public float angleOffset;
            public float delay;
            public int shotIndex;
        }

        public class ProjectileException : Exception
        {
            public ProjectileException()
            {
            }

            public ProjectileException(string message) : base(message)
            {
            }

            public ProjectileException(string message, Exception inner) : base(message, inner)
            {
            }
        }

        private void CheckIfProjectileHasBeenDestroyed(string message)
        {
            // A Unity object compares equal to null once destroyed. A callback awaited above may
            // have destroyed this projectile. The throw stops the rest of the shot rather than
            // working on a dead object.
            if (this == null)
            {
                throw new ProjectileException($"Projectile {GetName()} has been destroyed {message}");
            }
        }
    }
}
