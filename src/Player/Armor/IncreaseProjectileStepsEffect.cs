/*
 * Adds a fixed 0.5 modifier to the avatar's projectile steps on equip, and removes the same
 * modifier instance on stop.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor {
    public class IncreaseProjectileStepsEffect : ArmorEffect {
        private PlayerStatModifier modifier;
        public override void StartListeners() {
            modifier = new PlayerStatModifier(0.5f);
            avatar.projectileSteps.AddModifier(modifier);
        }
        public override void StopListeners() {
            avatar.projectileSteps.RemoveModifier(modifier);
        }
    }
}
