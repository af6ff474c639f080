/*
 * Adds amount to the avatar's essence activation stat through a stat modifier. The instance is
 * kept so StopListeners removes the same one.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor {
    public class IncreaseEssenceBouncesEffect : ArmorEffect {
        [SerializeField] private int amount = 1;
        private PlayerStatModifier modifier;

        public override void StartListeners() {
            modifier = new PlayerStatModifier(amount);
            avatar.essenceActivations.AddModifier(modifier);
        }

        public override void StopListeners() {
            avatar.essenceActivations.RemoveModifier(modifier);
        }
    }
}
