/*
 * Defines a beast attack zone shaped by a collider and a tile mesh. The zone fires only while
 * enough of its attacking tiles' entities are alive. Show and Hide drive the visible mesh and, for
 * status-field attacks, a preview field object. TriggerAttack first refreshes the list of avatar
 * entities inside the collider, then damages them or activates the preview made by an earlier
 * Show. Death and resurrection of the attacking entities hide or re-show the zone. A cancel blocks
 * only the next trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player;
using BeastBreaker.Records;
using BeastBreaker.Resources;
using UnityEngine;
using Galnefen;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Beasts
{
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(TileShape))]
    public class BeastAttack : MonoBehaviour
    {
        public enum AttackType
        {
            Damage,
            StatusField
        }

        public AttackType attackType;

        [ShowIfEnum(nameof(attackType), nameof(AttackType.StatusField))]
        public StatusField statusFieldPrefab;

        public bool isDrained { get; set; } = false;

        public List<TileData> attackingTiles;

        /// <summary>
        /// Example: with three attacking tiles, 0 needs all three alive, and 2 lets the attack fire
        /// with any two alive.
        /// </summary>
        [Tooltip("The minimum number of attacking entities that have to be alive for the attack to trigger, 0 means all are required")]
        public int numAttackingEntitiesNecessary = 0;

        [Header("Juice")]
        public ShakeDefinition attackShake;

        /// <summary>
        /// Cleared at the end of every TriggerAttack call, so a cancel lasts for one trigger only.
        /// </summary>
        public bool wasCancelled = false;

        public bool isActive => gameObject.activeInHierarchy;

        /// <summary>
        /// True only when the mesh renderer exists and is enabled, which is what Show and Hide
        /// toggle.
        /// </summary>
        public bool isVisible => meshGenerator != null &&
                                 meshGenerator.meshRenderer != null &&
                                 meshGenerator.meshRenderer.enabled;

        private Collider2D collider { get; set; }
        private List<Entity> overlappingEntities { get; set; }

        // Tile
        private MeshGenerator _meshGenerator;

        /// <summary>
        /// Fetched lazily and fetched again if the cached component has been destroyed, since
        /// Unity's null check treats a destroyed component as null.
        /// </summary>
        private MeshGenerator meshGenerator {
            get {
                if (_meshGenerator == null) {
                    _meshGenerator = GetComponent<MeshGenerator>();
                }

                return _meshGenerator;
            }
        }

        private TileShape_Circle circleShapeCached;

        public TileShape_Circle circleShape {
            get {
                if (circleShapeCached == null) {
                    circleShapeCached = GetComponent<TileShape_Circle>();
                }

                return circleShapeCached;
            }
        }
        
        private Beast beastCached;

        public Beast beast {
            get {
                if (beastCached == null) {
                    beastCached = GetComponentInParent<Beast>();
                }

                return beastCached;
            }
        }

        private StatusField statusFieldPreview;
        
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. It puts the object
        /// on the damage-zone layer and turns off mortar on its tile shape.
        /// </summary>
        private void Reset() {
            gameObject.layer = (int)GameLayer.DamageZone;

            GetComponent<TileShape>().hasMortar = false;
        }

        /// <summary>
        /// Awake runs before OnEnable, so the overlap list exists before any handler can use it.
        /// </summary>
        private void Awake() {
            collider = GetComponent<Collider2D>();
            overlappingEntities = new List<Entity>();
        }
        
        /// <summary>
        /// Subscribes to the entities of the current attackingTiles on every enable, and OnDisable
        /// removes the same pair, so the subscriptions stay balanced.
        /// </summary>
        private void OnEnable() {
            if (attackingEntities != null) {
                foreach (Entity entity in attackingEntities) {
                    entity.onDie += OnAttachedEntityDie;
                    entity.onResurrect += OnAttachedEntityResurrect;
                }
            }
        }

        private void OnDisable() {
            if (attackingEntities != null) {
                foreach (Entity entity in attackingEntities) {
                    entity.onDie -= OnAttachedEntityDie;
                    entity.onResurrect -= OnAttachedEntityResurrect;
                }
            }
        }

        public bool canAttack {
            get {
                // Player's BeastAttacks can be cancelled
                if (wasCancelled) {
                    return false;
                }

                int numAlive = 0;

                if (attackingEntities != null) {
                    foreach (Entity attackingEntity in attackingEntities) {
                        if (attackingEntity.isAlive) {
                            numAlive++;
                        }
                    }
                }

                if (numAttackingEntitiesNecessary == 0) {
                    // With no minimum set, every attacking entity must be alive, so one dead
                    // entity disables the attack.
                    return numAlive >= attackingEntities.Count;
                }

                return numAlive >= numAttackingEntitiesNecessary;
            }
        }

        public List<Entity> attackingEntities {
            // Builds a new list from attackingTiles on each access, so callers see the current
            // tile entities.
            get { return attackingTiles.Select(t => t.entity).ToList(); }
        }

        public async Task TriggerAttack() {
            if (canAttack) {
                // Check for overlaps first
                EvaluateAllOverlappingEntities();

                if (attackType == AttackType.Damage) {
                    // A drained attack always deals 1 damage instead of the beast's strength.
                    int damage = isDrained ? 1 : beast.stats.strength;
                    // Loops over a copy, because a re-evaluation of overlaps while a Damage call
                    // is awaited would otherwise change the list mid-loop.
                    List<Entity> overlappingEntities = new List<Entity>(this.overlappingEntities);
                    foreach (Entity entity in overlappingEntities)
                    {
                        // The first attacking entity is given as the damage source, or null when
                        // there are no tiles.
                        await entity.Damage(damage, attackingEntities.Count > 0 ? attackingEntities[0] : null);
                    }
                }
                else if (attackType == AttackType.StatusField) {
                    // Uses the preview that Show created. The preview exists only if Show ran
                    // while canAttack was true.
                    statusFieldPreview.Activate();
                    
                    // The status field handles despawning itself once it's done
                    statusFieldPreview = null;
                }

                if (attackShake != null) {
                    WorldCamera.I.shaker.Shake(attackShake, 1f);
                }
            }

            // Reset whether or not the attack fired, so a cancelled attack is skipped once and
            // then becomes available again.
            wasCancelled = false;
        }

        public List<Entity> GetAllPossibleEntities() {
            HashSet<Entity> possibleEntities = new HashSet<Entity>();

            // Only avatar entities are candidates. The set drops duplicates before the list is
            // returned.
            foreach (Avatar avatar in Avatar.allAvatars) {
                possibleEntities.Add(avatar.entity);
            }

            return possibleEntities.ToList();
        }

        // Used by the attack to update the entities it's overlapping with at different times
        public void EvaluateAllOverlappingEntities() {
            // The object is briefly activated for the query and then returned to its own prior
            // active flag. When it was inactive, this also runs OnEnable and then OnDisable, which
            // leaves the handler subscriptions unchanged.
            bool prevActive = gameObject.activeSelf;
            gameObject.SetActive(true);
            overlappingEntities.Clear();

            foreach (Entity entity in GetAllPossibleEntities()) {
                // A point test on each entity's transform position, so an entity counts only when
                // its position lies inside the collider.
                if (this.collider.OverlapPoint(entity.transform.position)) {
                    overlappingEntities.Add(entity);
                }
            }

            gameObject.SetActive(prevActive);
        }

        public bool IsOverlappingEntity(Entity entity) {
            return overlappingEntities.Contains(entity);
        }

        public void Cancel() {
            wasCancelled = true;
            Hide();
        }

        public void Uncancel() {
            wasCancelled = false;
        }

        public void RefreshShape() {
            meshGenerator.outline = GetComponent<TileShape>().GetInnerOutline();
            meshGenerator.Generate();
        }

        public void SetVisible(bool visible) {
            if (visible) {
                Show();
            }
            else {
                Hide();
            }
        }
        
        public void Show() {
            // The mesh is shown only while the attack can fire. A zone whose entities are dead
            // stays hidden.
            if (meshGenerator != null && meshGenerator.meshRenderer != null && canAttack) {
                meshGenerator.meshRenderer.enabled = true;
            }
            
            // Each call makes a new preview, destroying the one an earlier call made.
            if (attackType == AttackType.StatusField && canAttack) {
                if (statusFieldPreview != null) {
                    Destroy(statusFieldPreview.gameObject);
                }
                // Create the preview
                statusFieldPreview = Instantiate(statusFieldPrefab, circleShape.GetCenter(), Quaternion.identity);
                statusFieldPreview.Init(circleShape.radius);
            }
        }

        public void Hide() {
            if (meshGenerator != null && meshGenerator.meshRenderer != null) {
                meshGenerator.meshRenderer.enabled = false;
            }

            // Hiding also discards the status-field preview, so a later trigger needs a fresh
            // Show.
            if (statusFieldPreview != null) {
                Destroy(statusFieldPreview.gameObject);
                statusFieldPreview = null;
            }
        }

        /// <summary>
        /// Hides the zone as soon as a death drops it below the required number of living entities.
        /// </summary>
        private void OnAttachedEntityDie(DeathRecord deathRecord) {
            if (!canAttack) {
                Hide();
            }
        }

        private void OnAttachedEntityResurrect() {
            if (canAttack) {
                Show();
            }
        }

        private const int ICON_GIZMO_SIZE = 250;

        private void OnDrawGizmos() {
            if (attackType == AttackType.StatusField && circleShape != null) {
                Vector2 center = circleShape.GetCenter();
                if (statusFieldPrefab != null)
                {
                    // The rect starts half a size above the center and has negative height, so the
                    // 250-unit square runs downward and is centered on the circle.
                    Gizmos.DrawGUITexture(new Rect(center.x - (ICON_GIZMO_SIZE / 2f), center.y + (ICON_GIZMO_SIZE / 2f), ICON_GIZMO_SIZE, -ICON_GIZMO_SIZE), statusFieldPrefab.icon.texture);
                }
            }
        }
    }
}
