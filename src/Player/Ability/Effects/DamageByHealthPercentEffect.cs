/*
 * Deals damage equal to a fraction of each struck entity's current health on projectile impact,
 * pierce, area overlap and area spawn. All four handlers pass their entities to Damage. Damage
 * works out and awaits one hit per entity in turn.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class DamageByHealthPercentEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap, IProjectileAoeSpawn
    {
        public float percent = 0.5f;

        private async Task Damage(Projectile projectile, ImpactRecord impact, System.Collections.Generic.IEnumerable<Entity> hits)
        {
            foreach (Entity entity in hits)
            {
                // The product is floored. With percent 0.5, an entity at 7 health takes 3, and one
                // at 1 health takes 0.
                int damage = Mathf.FloorToInt(entity.health.amount * percent);
                await DealDamage(damage, projectile, impact, entity, DamageRecord.DamageFlavor.Normal);
            }
        }
            
        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            await Damage(projectile, impact, impact.hitEntities);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // A spawned area has no impact record, so null goes in and the area's own entity list
            // supplies the targets.
            await Damage(projectile, null, aoe.entities);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Damage(projectile, impact, impact.hitEntities);
        }
    }
}
