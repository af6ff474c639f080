/*
 * Heals the ability's target avatar by the configured amount, which is 1 by default, each time the
 * effect runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Effects
{
    public class GainHealthEffect : UniversalPlayerAbilityEffect
    {
        public VariableReference healthGain = new VariableReference(1);

        protected override async Task Execute()
        {
            await ability.targetAvatar.entity.health.Gain(healthGain.GetValue(ability.variableData, ability.isUpgraded));
        }
    }
}
