/*
 * Grants amount charge once on equip. Nothing is taken back when listeners stop.
 */
using UnityEngine;

namespace BeastBreaker.Player.Armor {
    public class IncreaseStartingChargeEffect : ArmorEffect {
        [SerializeField] private int amount = 5;

        public override async void StartListeners() {
            await avatar.charge.Gain(amount, false);
        }
        public override void StopListeners() {
        }
    }
}
