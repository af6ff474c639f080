/*
 * Passes when the ability's weapon resource count compares against the threshold using the chosen
 * operator.
 */
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using TMPro;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Conditions
{
    public class WeaponResourceCondition : PlayerAbilityEffectCondition
    {
        public CompareOp comparison;
        public int threshold;

        protected override bool EvaluateCondition(CheckConditionData conditionData)
        {
            // Without a projectile in the check data the condition passes, so the count is
            // compared only when one is present.
            if (conditionData.projectile == null) return true;

            var resourceCount = conditionData.ability.GetWeaponResourceCount();
            return Compare(comparison, resourceCount, threshold);
           
        }
    }
}
