/*
 * Adds charge to the ability's target avatar. On impact, pierce and dealt damage, the configured
 * amount is multiplied by the number of objects hit. Area spawn, area overlap, ability start,
 * ability end and each projectile step grant the amount once.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Effects
{
    public class GainChargeEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeSpawn, IProjectileAoeOverlap, IProjectileTakeStep, IAbilityStart, IAbilityEnd
    {
        public VariableReference amount;

        /// <summary>
        /// The handlers call this without awaiting it, so they return before the charge changes.
        /// For example, amount 2 with 3 hits adds 6.
        /// </summary>
        private async void Gain(int hits)
        {
            await ability.targetAvatar.charge.Gain(hits * amount.GetValue(ability.variableData, ability.isUpgraded));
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
        /// This fires on every step a projectile takes, so a projectile that travels 5 steps adds
        /// five times the amount.
        /// </summary>
        public async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
        {
            Gain(1);
        }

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
