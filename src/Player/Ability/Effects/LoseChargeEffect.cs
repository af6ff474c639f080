/*
 * Removes charge from the ability's target avatar on projectile impact, pierce and ability start.
 * It takes either a fixed amount or all of the charge. Every handler passes the target avatar to
 * LoseCharge, which picks the action by lossMode.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class LoseChargeEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IAbilityStart
    {
        /// <summary>
        /// The inspector shows this only in Fixed mode, and All mode never reads it.
        /// </summary>
        [ShowIfEnum("lossMode", nameof(LossMode.Fixed))]
        public VariableReference fixedLoss = new VariableReference(1);
        public LossMode lossMode;
        
        public enum LossMode { Fixed, All }
        
        private async Task LoseCharge(Avatar avatar)
        {
            switch (lossMode)
            {
                case LossMode.Fixed:
                    await avatar.charge.Lose(fixedLoss.GetValue(ability.variableData, ability.isUpgraded));
                    break;
                // All mode calls LoseAll, so the loss does not depend on the current charge or on
                // fixedLoss.
                case LossMode.All:
                    await avatar.charge.LoseAll();
                    break;
            }
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await LoseCharge(ability.targetAvatar);
        }

        public async Task OnAbilityStart()
        {
            await LoseCharge(ability.targetAvatar);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await LoseCharge(ability.targetAvatar);
        }
    }
}
