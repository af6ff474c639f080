/*
 * Lets a snail charm start and stop every ArmorEffect on its GameObject for an avatar. ArmorSet
 * drives both calls.
 */
using UnityEngine;
using BeastBreaker.Data;

namespace BeastBreaker.Player.Armor {
    public class SnailCharm : MonoBehaviour {
        public SnailCharmData data;
        ArmorEffect[] effects;

        private void Awake() {
            effects = GetComponents<ArmorEffect>();
        }

        public void StartListeners(Avatar avatar) {
            foreach (ArmorEffect effect in effects) {
                // Assigned before StartListeners, because effects read avatar while starting.
                effect.avatar = avatar;
                effect.StartListeners();
            }
        }

        public void StopListeners() {
            foreach (ArmorEffect effect in effects) {
                effect.StopListeners();
            }
        }
    }
}
