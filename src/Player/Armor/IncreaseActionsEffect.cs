/*
 * Raises the avatar's maximum actions by amount while equipped, and lowers it by the same amount
 * when listeners stop.
 */
using UnityEngine;
using BeastBreaker.Resources;

namespace BeastBreaker.Player.Armor {
    public class IncreaseActionsEffect : ArmorEffect {
        [SerializeField] private int amount = 1;

        public override async void StartListeners() {
            await avatar.actions.SetMax(avatar.actions.max + amount);
        }
        public override async void StopListeners() {
            await avatar.actions.SetMax(avatar.actions.max - amount);
        }
    }
}
