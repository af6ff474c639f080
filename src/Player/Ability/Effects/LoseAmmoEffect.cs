/*
 * Removes ammo from the ability's target avatar. On impact, pierce and dealt damage, the loss is
 * multiplied by the number of objects hit. Area spawn, area overlap, ability start and ability end
 * remove it once. An amount of -1 empties the ammo instead.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Effects
{
    public class LoseAmmoEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeSpawn, IProjectileAoeOverlap, IAbilityStart, IAbilityEnd
    {
        public VariableReference amount;

        /// <summary>
        /// Every handler awaits this, so the loss has finished by the time the handler returns.
        /// </summary>
        private async Task Lose(int hits)
        {
            int resourceLossAmount = amount.GetValue(ability.variableData, ability.isUpgraded);
            // The value -1 means "lose all" whatever the hit count. Any other value is multiplied
            // by hits: 2 per hit with 3 hits loses 6.
            if (resourceLossAmount == -1)
            {
                await ability.targetAvatar.ammo.LoseAll();
            }
            else
            {
                await ability.targetAvatar.ammo.Lose(hits * resourceLossAmount);
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Lose(impact.numObjectsHit);
        }

        public async Task OnDealtDamage(Projectile projectile, ImpactRecord impact)
        {
            await Lose(impact.numObjectsHit);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            await Lose(1);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            await Lose(1);
        }

        public async Task OnAbilityStart()
        {
            await Lose(1);
        }

        public async Task OnAbilityEnd()
        {
            await Lose(1);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Lose(impact.numObjectsHit);
        }
    }
}
