/*
 * Grants amount block once on equip. StopListeners does nothing, so the block stays after removal.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor {
    public class IncreaseStartingBlockEffect : ArmorEffect {
        [SerializeField] private int amount = 5;

        public override async void StartListeners() {
            await avatar.entity.block.Gain(amount, false);
        }
        public override void StopListeners() {

        }
    }
}
