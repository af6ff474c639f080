/*
 * Gives ammo to the ability's target avatar. On impact, pierce and dealt damage, the configured
 * amount is multiplied by the number of objects hit. Area spawn, area overlap, ability start and
 * ability end grant the amount once.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Effects
{
    public class GainAmmoEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeSpawn, IProjectileAoeOverlap, IAbilityStart, IAbilityEnd
    {
        public VariableReference amount;

        /// <summary>
        /// The handlers don't await this, so they complete before the ammo is added. For example,
        /// amount 1 with 4 objects hit adds 4.
        /// </summary>
        private async void Gain(int hits)
        {
            await ability.targetAvatar.ammo.Gain(hits * amount.GetValue(ability.variableData, ability.isUpgraded));
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Gain(impact.numObjectsHit);
        }

        public async Task OnDealtDamage(Projectile projectile, ImpactRecord impact)
        {
            Gain(impact.numObjectsHit);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            Gain(1);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            Gain(1);
        }

        /// <summary>
        /// Start and end both grant once, so an ability that only starts and ends gains twice the
        /// amount.
        /// </summary>
        public async Task OnAbilityStart()
        {
            Gain(1);
        }

        public async Task OnAbilityEnd()
        {
            Gain(1);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            Gain(impact.numObjectsHit);
        }
    }
}
