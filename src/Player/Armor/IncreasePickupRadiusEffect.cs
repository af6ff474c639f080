/*
 * Adds amount to the avatar's pickup radius through a stat modifier held in a field, so
 * StopListeners can remove that exact instance.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor {
    public class IncreasePickupRadiusEffect : ArmorEffect {
        [SerializeField] private int amount = 1;
        private PlayerStatModifier modifier;

        public override void StartListeners() {
            modifier = new PlayerStatModifier(amount);
            avatar.pickupRadius.AddModifier(modifier);
        }

        public override void StopListeners() {
            avatar.pickupRadius.RemoveModifier(modifier);
        }
    }
}
