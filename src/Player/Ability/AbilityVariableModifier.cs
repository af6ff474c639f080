/*
 * Adjusts an integer ability variable when the owning PlayerAbility asks for it by id, using one
 * of four arithmetic operations against a value read from a chosen source. ApplyModifier filters
 * by id and applies the operation. GetModifierValue picks the source from the modifier enum: the
 * ability's own variable data, the ability's target avatar, or the current fight's beast.
 * sortOrder exposes the inspector order so several modifiers on one ability can be applied lowest
 * first. The ability reference is cached in Awake, so ApplyModifier must not be called before
 * then.
 */
using System;
using UnityEngine;
using BeastBreaker.Data;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Shared;
using BeastBreaker.Weapons;

namespace BeastBreaker.Player.Ability {
    public class AbilityVariableModifier : MonoBehaviour {
        public enum Operation { Set, Add, Multiply, Divide }
        public enum Modifier { Variable, StatusEffect, Health, Block, Inertia, BeastStat, Ammo , Charge , Actions, ActionsPlusOne, WeaponResource }
        [Tooltip("Determines when this modifier is applied relative to other modifiers. Lower numbers go first.")]
        [SerializeField] private int order = 0;
        [SerializeField] private VariableReference variable;
        [SerializeField] private Operation operation;
        [SerializeField] private Modifier modifier;
        [SerializeField, ShowIfEnum("modifier", "Variable")] VariableReference modifierVariable;
        [SerializeField, ShowIfEnum("modifier", "StatusEffect")] StatusEffect modifierStatusEffectType;
        [SerializeField, ShowIfEnum("modifier", "BeastStat")] BeastStat modifierBeastStat;
        /// <summary>
        /// Cached from the same GameObject. Every source except BeastStat reads through it.
        /// </summary>
        private PlayerAbility ability;
        public int sortOrder { get { return order; } }
        private void Awake() {
            ability = GetComponent<PlayerAbility>();
        }

        public void ApplyModifier(string id, ref int modifiedValue) {
            // For a non-matching id the method returns with modifiedValue unchanged, so a caller
            // can run every modifier for every variable.
            if (variable.GetId() != id) {
                return;
            }
            switch (operation) {
                case Operation.Set: modifiedValue = GetModifierValue(); break;
                case Operation.Add: modifiedValue = modifiedValue + GetModifierValue(); break;
                case Operation.Multiply: modifiedValue = modifiedValue * GetModifierValue(); break;
                // Integer division truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives -3. A
                // source value of 0 throws DivideByZeroException.
                case Operation.Divide: modifiedValue = modifiedValue / GetModifierValue(); break;
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each case reads its value at call time, so the result follows the current state of the
        /// target avatar, ability or beast.
        /// </summary>
        private int GetModifierValue() {
            switch (modifier) {
                case Modifier.Variable: return modifierVariable.GetValue(ability.variableData, ability.isUpgraded);
                // The status effect is looked up by the runtime type of the assigned StatusEffect
                // asset, not by the asset instance itself.
                case Modifier.StatusEffect: return ability.targetAvatar.GetStatusEffectOfType(modifierStatusEffectType.GetType()).value;
                case Modifier.Health: return ability.targetAvatar.entity.health;
                case Modifier.Block: return ability.targetAvatar.entity.block;
                case Modifier.Inertia: return ability.As<HammerAbility>().combo;
                case Modifier.Charge: return ability.targetAvatar.charge;
                case Modifier.BeastStat: switch (modifierBeastStat) {
                        case BeastStat.Agility: return VoSingleton<FightManager>.I.beast.stats.strength;
                        case BeastStat.Rage: return VoSingleton<FightManager>.I.beast.stats.strength;
                        case BeastStat.Frost: return VoSingleton<FightManager>.I.beast.stats.strength;
                        default: throw new NotImplementedException();
                    }
                case Modifier.Ammo: return ability.targetAvatar.ammo;
                case Modifier.Actions: return ability.targetAvatar.actions.amount;
                // One more than the avatar's current action count, so 2 actions gives 3.
                case Modifier.ActionsPlusOne: return ability.targetAvatar.actions.amount + 1;
                case Modifier.WeaponResource: return ability.GetWeaponResourceCount();
                default: throw new NotImplementedException();
            }
        }
    }
}
