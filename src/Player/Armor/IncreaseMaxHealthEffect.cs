/*
 * Raises max health by amount with ResourceMaxBehaviour.Gain on equip. On stop it lowers max
 * health by the same amount, using SetMax's default behaviour.
 */
using UnityEngine;
using BeastBreaker.Resources;

namespace BeastBreaker.Player.Armor {
    public class IncreaseMaxHealthEffect : ArmorEffect {
        [SerializeField] private int amount = 5;

        public override async void StartListeners() {
            await avatar.entity.health.SetMax(avatar.entity.health.max + amount, ResourceMaxBehaviour.Gain);
        }
        public override async void StopListeners() {
            await avatar.entity.health.SetMax(avatar.entity.health.max - amount); // don't lose
        }
    }
}
