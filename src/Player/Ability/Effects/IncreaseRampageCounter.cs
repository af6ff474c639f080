/*
 * Adds the configured amount, 1 by default, to the fight manager's flee resource each time the
 * effect runs.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class IncreaseRampageCounter : UniversalPlayerAbilityEffect
    {

        public VariableReference amount = new VariableReference(1);

        protected override async Task Execute()
        {
            await FightManager.I.flee.Gain(amount.GetValue(ability.variableData, ability.isUpgraded));
        }
    }
}
