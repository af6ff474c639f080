/*
 * Adds a pickup radius modifier to the target avatar each time the effect runs. Each run
 * subscribes to the avatar's onAbilityEnd. When that handler fires, it unsubscribes and, if the
 * effect is temporary, removes every collected modifier and empties the list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
    public class ModifyPickupRadiusEffect : UniversalPlayerAbilityEffect
    {
        [SerializeField]
        [Tooltip("If true, automatically removes damage changes when ability finishes")]
        private bool isTemporary = true;

        public VariableReference amount;
        /// <summary>
        /// This holds every modifier added since the last removal, so several runs within one
        /// ability are undone together.
        /// </summary>
        private readonly List<PlayerStatModifier> modifiers = new List<PlayerStatModifier>();

        protected override async Task Execute()
        {
            ability.targetAvatar.onAbilityEnd += OnAvatarAbilityEnd;
            
            PlayerStatModifier modifier = new PlayerStatModifier(amount.GetValue(ability.variableData, ability.isUpgraded));
            ability.targetAvatar.pickupRadius.AddModifier(modifier);
            modifiers.Add(modifier);
        }

        private async Task OnAvatarAbilityEnd(PlayerAbility playerAbility)
        {
            // This unsubscribe runs before the temporary check, so it happens whether or not the
            // modifiers are removed.
            ability.targetAvatar.onAbilityEnd -= OnAvatarAbilityEnd;
            // When the effect is not temporary, the modifiers stay on the radius and remain in the
            // list.
            if (isTemporary)
            {
                foreach (PlayerStatModifier modifier in modifiers)
                {
                    ability.targetAvatar.pickupRadius.RemoveModifier(modifier);
                }

                modifiers.Clear();
            }
        }
    }
}
