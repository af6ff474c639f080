/*
 * Adds a 0.5 stat modifier to the avatar's step stat while equipped. The instance is kept so
 * StopListeners removes exactly that modifier.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor {
    public class IncreaseAvatarStepsEffect : ArmorEffect {
        private PlayerStatModifier modifier;
        public override void StartListeners() {
            modifier = new PlayerStatModifier(0.5f);
            avatar.avatarSteps.AddModifier(modifier);
        }
        public override void StopListeners() {
            avatar.avatarSteps.RemoveModifier(modifier);
        }
    }
}
