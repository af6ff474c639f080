/*
 * Runs the Echo companion's one-shot attack: it fires a ring of projectiles inward from the
 * arena's border and pins them into whatever living entity they strike. Execute builds the four
 * arena edges, casts one long ray per evenly spaced angle from the origin, and spawns a projectile
 * near the first edge each ray crosses. Each projectile is aimed and shot without awaiting, with
 * OnArrowImpact subscribed to its impacts. Execute itself waits only for the pre-delay, the short
 * gap after each shot and a final second.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using UnityEngine;
using UnityAsync;
using Galnefen;

namespace BeastBreaker.Battle.Companions
{
    public class EchoBattleCompanion : BattleCompanion, IDamageDealer
    {
        [SerializeField]
        private int projectileCount = 10;

        [SerializeField]
        private PlayerAbilityProjectile projectileData;

        [SerializeField]
        private float preDelay = .2f;

        [SerializeField]
        private float midDelay = .05f;

        [SerializeField]
        private GameObject hitParticles;

        [SerializeField, FMODUnity.EventRef]
        private string shootSound;

        [SerializeField, FMODUnity.EventRef]
        private string hitSound;

        public string damageDealerName => name;

        public override async Task Execute()
        {
            isUsed = true;
            var area = FightManager.I.arena.bounds;
            // The corners go around the rectangle in order: min, min shifted right by the width,
            // max, then max shifted left by the width. Pairing neighbours gives the four edges,
            // and the last pair closes back to p1.
            var p1 = area.min;
            var p2 = area.min + Vector2.right * area.width;
            var p3 = area.max;
            var p4 = area.max - Vector2.right * area.width;

            var segments = new[]
            {
                (p1, p2), (p2, p3), (p3, p4), (p4, p1)
            };

            await Await.Seconds(preDelay);
            // With the default of 10 projectiles the step is 36°, so rays leave at 0°, 36° and so
            // on up to 324°. Each ray is 100000 units long, so it reaches past any edge.
            var angleStep = 360f / projectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
                var rayPoint = VoHelp2D.GetVector(i * angleStep, 100000f);

                for (int j = 0; j < 4; j++)
                {
                    var hit = VoHelp2D.GetLineIntersection(Vector2.zero, rayPoint, segments[j].Item1, segments[j].Item2);
                    // Only the first edge the ray crosses spawns a projectile, because the break
                    // ends the edge loop. A ray through a corner therefore still fires once.
                    if (hit != null)
                    {
                        var projectileObj = Instantiate(projectileData.prefab);
                        projectileObj.speedMultiplier = projectileData.speedMultiplier;
                        projectileObj.stepsRemaining = 100000;
                        projectileObj.collision.AddModifier(projectileData.collisionModifier);
                        // MoveTowards pulls the spawn point at most 100 units from the edge
                        // crossing toward the origin. If the crossing is closer than 100 units,
                        // the projectile starts at the origin itself.
                        projectileObj.transform.position = Vector2.MoveTowards(hit.Value, Vector2.zero, 100f);
                        // The aim direction comes from VoHelp2D.GetAngleDiff between the origin
                        // and the spawn point. It is read after the position is set, so it follows
                        // that spawn point.
                        AsyncUtils.FireAndForget(() =>
                        {
                            var angle = VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position);
                            return projectileObj.Aim(VoHelp2D.GetVector(angle, 1f), projectileData);
                        });
                        projectileObj.onImpact += OnArrowImpact;
                        // Shoot is not awaited, so the loop moves on after midDelay and no
                        // projectile has to land before Execute finishes.
                        AsyncUtils.FireAndForget(() => projectileObj.Shoot(null));
                        SoundController.I.PlayOneShot(shootSound);
                        await Await.Seconds(midDelay);
                        break;
                    }
                }
            }
            
            TileAfterImage.FadeAllAfterImages();
            await Await.Seconds(1f);
        }

        /// <summary>
        /// Runs on each impact of an Echo projectile. Every beast scale among the hit entities is
        /// killed. The first living entity that is not a scale stops the projectile, and the loop
        /// ends there. Hit particles spawn at impact.pos whatever was hit.
        /// </summary>
        private async Task OnArrowImpact(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            SoundController.I.PlayOneShot(hitSound);

            foreach (var entity in impact.hitEntities)
            {
                if (entity.isBeastScale)
                {
                    AsyncUtils.FireAndForget(() => entity.Die(null, false, true, false, null));
                }
                else
                {
                    if (entity.isAlive)
                    {
                        projectile.Stop();
                        // The position is set before SetParent, so the projectile stays at the
                        // impact point and then moves with the entity it is stuck in.
                        projectile.transform.position = impact.pos;
                        projectile.transform.SetParent(entity.transform);
                        // The projectile is attached through its DaggerItem component. A prefab
                        // without one stays parented to the entity but only logs an error.
                        if (projectile.TryGetComponent<Pickups.DaggerItem>(out var dagger))
                        {
                            AsyncUtils.FireAndForget(() => dagger.OnAttachToObject(entity));
                        }
                        else
                        {
                            Debug.LogError($"Dagger {projectile.name} does not have a DaggerItem component!", projectile);
                        }

                        break;
                    }
                }
            }


            var particles = Instantiate(hitParticles);
            particles.transform.position = impact.pos;
        }

        private async Task OnAoeOverlapEntities(List<Entity> entities)
        {
            foreach (var entity in entities)
            {
                var damage = 1;
                if (entity.isBeastCore)
                {
                    if (FightManager.I.beast.vitalEntities.Contains(entity) && entity.health <= 1)
                    {
                        damage = entity.health - 1;
                    }
                }

                await entity.Damage(damage, this, null, false, DamageRecord.DamageFlavor.Normal);
            }
        }
    }
}
