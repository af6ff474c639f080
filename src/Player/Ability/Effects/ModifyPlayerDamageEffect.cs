/*
 * Raises the target avatar's damage by a fixed amount each time the effect runs and refreshes the
 * ability's damage variables. On the avatar's next ability end, the subscribed handler
 * unsubscribes and, if the effect is temporary, removes every modifier it added.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
    public class ModifyPlayerDamageEffect : UniversalPlayerAbilityEffect
    {
        [SerializeField]
        private int amount = 1;
        
        [SerializeField]
        [Tooltip("If true, automatically removes damage changes when ability finishes")]
        private bool isTemporary = true;

        /// <summary>
        /// This collects the modifiers from every run, so all of them are removed together at
        /// ability end.
        /// </summary>
        private readonly List<PlayerStatModifier> modifiers = new List<PlayerStatModifier>();

        protected override async Task Execute()
        {
            ability.targetAvatar.onAbilityEnd += OnAvatarAbilityEnd;

            PlayerStatModifier modifier = new PlayerStatModifier(amount);
            ability.targetAvatar.damage.AddModifier(modifier);
            modifiers.Add(modifier);
            // The refresh follows AddModifier, so it runs with the new modifier already in place.
            ability.RefreshDamageVariables();
        }

        private async Task OnAvatarAbilityEnd(PlayerAbility playerAbility)
        {
            ability.targetAvatar.onAbilityEnd -= OnAvatarAbilityEnd;
            // A non-temporary effect leaves the damage raised, and its modifiers stay in the list.
            if (isTemporary)
            {
                foreach (PlayerStatModifier modifier in modifiers)
                {
                    ability.targetAvatar.damage.RemoveModifier(modifier);
                }
                modifiers.Clear();
            }
        }
    }
}
