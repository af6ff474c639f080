/*
 * Plays the launch sound registered for the selected weapon and this ability's movement type,
 * logging a warning and playing nothing when none is set.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class PlayLaunchSoundEffect : UniversalPlayerAbilityEffect {
        protected override async Task Execute() {
            var weaponType = GlobalGameData.I.avatarData.equipment.selectedWeapon;
            var sound = SettingsManager.I.WeaponSoundSettings.GetLaunchSound(weaponType, this.ability.movementType);

            if (string.IsNullOrEmpty(sound)) {
                Debug.LogWarning($"No launch sound is setup for {weaponType}");
                return;
            }

            SoundController.I.PlayOneShot(sound);
        }
    }
}
