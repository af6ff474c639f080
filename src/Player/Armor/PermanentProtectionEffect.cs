/*
 * While equipped, cancels each negative status effect as it is added to the avatar, and plays a
 * sound each time.
 */
using System.Threading.Tasks;
using FMODUnity;
using UnityEngine;
using BeastBreaker.Player.StatusEffects;

namespace BeastBreaker.Player.Armor {
    public class PermanentProtectionEffect : ArmorEffect {
        [EventRef] public string triggerSound;
        public override void StartListeners() {
            avatar.onStatusEffectAdded += OnStatusEffectAdded;
        }

        public override void StopListeners() {
            avatar.onStatusEffectAdded -= OnStatusEffectAdded;
        }

        private async Task OnStatusEffectAdded(StatusEffect statusEffect) {
            // Only EffectType.Negative is removed. Every other type stays on the avatar untouched.
            if (statusEffect.effectType != StatusEffect.EffectType.Negative) {
                return;
            }
            SoundController.I.PlayOneShot(triggerSound);
            avatar.RemoveStatusEffect(statusEffect);
        }
    }
}
