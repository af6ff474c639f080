/*
 * Passes when a variable read from the ability's data compares against the threshold using the
 * chosen operator. The variable is read through the reference, together with the ability's
 * upgraded state.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using TMPro;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Conditions
{
    public class VariableCounterCondition : PlayerAbilityEffectCondition
    {
        public VariableReference reference;
        public CompareOp comparison;
        public int threshold;

        protected override bool EvaluateCondition(CheckConditionData conditionData)
        {
            // The upgraded flag picks which value applies.
            int value = reference.GetValue(conditionData.ability.abilityData, conditionData.ability.isUpgraded);
            return Compare(comparison, value, threshold);
           
        }
    }
}
