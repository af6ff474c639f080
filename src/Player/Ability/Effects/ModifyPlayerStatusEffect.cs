/*
 * Changes the value of one status effect on the target avatar, found by the prefab's type. It can
 * set the value, add to it or subtract from it by the configured amount. A missing status is
 * either added at value 0 first or skipped, depending on addStatusEffectIfMissing. After the
 * change, a status whose value is empty is removed.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.StatusEffects;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class ModifyPlayerStatusEffect : UniversalPlayerAbilityEffect
    {
        public enum ModifyMode
        {
            Set,
            Add,
            Subtract
        }
        
        public StatusEffect statusEffectPrefab;
        public VariableReference modifyAmount = new VariableReference(1);
        public bool addStatusEffectIfMissing;
        public ModifyMode modifyMode;

        protected override async Task Execute()
        {
            // The lookup uses the prefab's runtime type, so any existing status of that exact
            // class matches.
            StatusEffect statusEffect = ability.targetAvatar.GetStatusEffectOfType(statusEffectPrefab.GetType());

            if (statusEffect == null)
            {
                if (addStatusEffectIfMissing)
                {
                    // The status is added at 0 so that the chosen mode decides its value.
                    // Subtract, or Set with 0, leaves it empty, and it is removed again below.
                    statusEffect = ability.targetAvatar.AddStatusEffect(statusEffectPrefab, 0);
                }
                else
                {
                    return;
                }
            }

            // No other mode value is handled, so the value stays unchanged apart from the
            // emptiness check below.
            switch (modifyMode)
            {
                case ModifyMode.Add:
                    await statusEffect.value.Gain(modifyAmount.GetValue(ability.variableData, ability.isUpgraded));
                    break;
                case ModifyMode.Subtract:
                    await statusEffect.value.Lose(modifyAmount.GetValue(ability.variableData, ability.isUpgraded));
                    break;
                case ModifyMode.Set:
                    await statusEffect.value.SetAmount(modifyAmount.GetValue(ability.variableData, ability.isUpgraded));
                    break;
            }

            // This check follows every mode, so Set 0 or a large enough Subtract takes the status
            // off the avatar.
            if (statusEffect.value.isEmpty)
            {
                ability.targetAvatar.RemoveStatusEffect(statusEffect);
            }
        }
    }
}
