/*
 * Gives actions to the ability's target avatar. On impact, pierce and dealt damage, the configured
 * amount is multiplied by the number of objects hit. Area spawn, area overlap and ability end
 * grant the amount once.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Effects
{
    public class GainActionsEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeSpawn, IProjectileAoeOverlap, IAbilityEnd
    {
        public VariableReference amount;

        /// <summary>
        /// The handlers call this without awaiting it, so they return before the gain finishes.
        /// With amount 2 and 3 objects hit, the avatar gains 6.
        /// </summary>
        private async void Gain(int hits)
        {
            await ability.targetAvatar.actions.Gain(hits * amount.GetValue(ability.variableData, ability.isUpgraded));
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
