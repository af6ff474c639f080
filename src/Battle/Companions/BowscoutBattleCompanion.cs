/*
 * Fires a ring of projectiles inward from the arena edges, one for each evenly spaced angle around
 * the origin, with a short pause between shots. Each projectile's impact handler plays a hit sound
 * and damages the entities it struck, spawns particles, and then detaches and queues the
 * projectile for destruction. If an area-of-effect prefab is set, the handler also spawns one at
 * the impact point, and that area damages everything it overlaps. Beast cores are kept from
 * dropping below 1 health by either kind of damage. Once every shot is out, the method fades all
 * tile after-images and waits one second before returning.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player.Ability;
using FMODUnity;
using UnityAsync;
using UnityEngine;
using Galnefen;
using Random = UnityEngine.Random;

namespace BeastBreaker.Battle.Companions
{
    public class BowscoutBattleCompanion : BattleCompanion, IDamageDealer
    {
        [SerializeField] private float preDelay = 0.2f;
        [SerializeField] private float midDelay = 0.05f;
        [SerializeField] private PlayerAbilityProjectile projectileData;
        [SerializeField] private int projectileCount = 20;
        [SerializeField] private GameObject hitParticles;
        [EventRef, SerializeField] private string shootSound;
        [SerializeField, EventRef] private string hitSound;
        [SerializeField] private AreaOfEffect aoePrefab;

        #region Implementation of BattleCompanion

        public override async Task Execute()
        {
            isUsed = true;
            // The four corners, built from the rect's min and max, are joined in order into a
            // closed loop of edges.
            Rect bounds = FightManager.I.arena.bounds;
            Vector2 tL = bounds.min;
            Vector2 tR = bounds.min + Vector2.right * bounds.width;
            Vector2 bR = bounds.max;
            Vector2 bL = bounds.max - Vector2.right * bounds.width;
            (Vector2, Vector2)[] lines =
            {
                (tL, tR),
                (tR, bR),
                (bR, bL),
                (bL, tL)
            };
            await Await.Seconds(preDelay);
            // Angles are evenly spaced in degrees; with the default of 20 projectiles, the step is
            // 18 degrees, giving 0, 18, …, 342.
            float ang = 360.0f / projectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
                // A very long ray from the origin is used so that it reaches past any arena edge
                // at this angle.
                Vector2 end = VoHelp2D.GetVector(i * ang, 100000.0f);
                for (int j = 0; j < 4; j++)
                {
                    Vector2? intersection = VoHelp2D.GetLineIntersection(Vector2.zero, end, lines[j].Item1, lines[j].Item2);
                    if (intersection == null)
                    {
                        // If no edge meets the ray, that angle produces no projectile.
                        continue;
                    }

                    Projectile projectileObj = Instantiate(projectileData.prefab);
                    projectileObj.speedMultiplier = projectileData.speedMultiplier;
                    projectileObj.stepsRemaining = 100000;
                    // The spawn point is pulled up to 100 units from the edge toward the origin,
                    // or onto the origin if the edge is closer than that.
                    projectileObj.transform.position = Vector2.MoveTowards(intersection.Value, Vector2.zero, 100);
                    AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position)), projectileData, null));
                    projectileObj.onImpact += OnArrowImpact;
                    AsyncUtils.FireAndForget(() => projectileObj.Shoot(null));
                    SoundController.I.PlayOneShot(shootSound);
                    await Await.Seconds(midDelay);
                    // The loop stops at the first edge hit, so each angle fires at most one
                    // projectile.
                    break;
                }
            }

            TileAfterImage.FadeAllAfterImages();
            await Await.Seconds(1.0f);
        }

        private async Task OnArrowImpact(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            SoundController.I.PlayOneShot(hitSound);
            foreach (Entity entity in impact.hitEntities)
            {
                int damage = 1;
                // A core at 1 health or less is skipped entirely, so arrows never finish off a
                // core.
                if (entity.isBeastCore && entity.health <= 1)
                {
                    continue;
                }

                AsyncUtils.FireAndForget(() => entity.Damage(damage, this, impact));
            }
            Instantiate(hitParticles).transform.position = impact.pos;
            // The handler unsubscribes before queuing destruction, so the projectile does not
            // trigger this handler again.
            projectile.onImpact -= OnArrowImpact;
            projectile.QueueDestruction();
            if (aoePrefab != null)
            {
                AreaOfEffect aoe = Instantiate(aoePrefab, impact.pos, Quaternion.identity);
                aoe.onAddEntities += OnAoeOverlapEntities;
                AsyncUtils.FireAndForget(() => aoe.FlashAndDie());
            }
        }

        private async Task OnAoeOverlapEntities(System.Collections.Generic.List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                int damage = 1;
                if (entity.isBeastCore && entity.health <= 1)
                {
                    // A core at 1 health gets 0 damage here. Above 1 health it takes the normal 1,
                    // so the area never reduces a core below 1 health.
                    damage = entity.health - 1;
                }

                await entity.Damage(damage, this);
            }
        }

        public string damageDealerName => name;

        #endregion
    }
}
