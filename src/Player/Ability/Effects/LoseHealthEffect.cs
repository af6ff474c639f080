/*
 * Damages the ability's own target avatar by a configured amount, 1 by default. It can optionally
 * ignore the avatar's block.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class LoseHealthEffect : UniversalPlayerAbilityEffect
    {
        public VariableReference healthLoss = new VariableReference(1);
        public bool ignoreBlock;
        
        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null,
            MovePath path = null,
            AreaOfEffect aoe = null,
            int stepCount = 0)
        {
            // When a projectile triggered the effect, its entity is passed as the damage dealer.
            // Otherwise the dealer is null.
            IDamageDealer damageDealer = projectile != null ? projectile.entity : null;
            await ability.targetAvatar.entity.Damage(healthLoss.GetValue(ability.variableData, ability.isUpgraded), damageDealer, null, ignoreBlock, DamageRecord.DamageFlavor.Normal);
        }
    }
}
