/*
 * Grants block to the ability's target avatar for any trigger. The amount is scaled by the number
 * of objects hit when the trigger carries an impact.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Effects
{
    public class GainBlockEffect : UniversalPlayerAbilityEffect
    {
        public VariableReference amount;

        /// <summary>
        /// This is not awaited by Execute, so Execute returns before the block is added. For
        /// example, amount 3 with 2 objects hit gives 6.
        /// </summary>
        private async void Gain(int hits)
        {
            await ability.targetAvatar.entity.block.Gain(hits * amount.GetValue(ability.variableData, ability.isUpgraded));
        }

        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null,
            MovePath path = null,
            AreaOfEffect aoe = null,
            int stepCount = 0)
        {
            // When there is no impact record, the count defaults to 1 and the amount is granted
            // once.
            if (impact != null)
            {
                Gain(impact.numObjectsHit);
            }
            else
            {
                Gain(1);
            }
        }
    }
}
