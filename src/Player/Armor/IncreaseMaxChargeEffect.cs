using UnityEngine;
using BeastBreaker.Resources;

namespace BeastBreaker.Player.Armor {
    /// <summary>
    /// Raises max charge by amount without gaining the added charge.
    /// </summary>
    public class IncreaseMaxChargeEffect : ArmorEffect {
        [SerializeField] private int amount = 5;

        public override async void StartListeners() {
            await avatar.charge.SetMax(avatar.charge.max + amount); // don't gain
        }
        public override async void StopListeners() {
            await avatar.charge.SetMax(avatar.charge.max - amount); 
        }
    }
}
