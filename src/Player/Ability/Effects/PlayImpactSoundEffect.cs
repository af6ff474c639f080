/*
 * Plays a one-shot impact sound when a projectile impacts, pierces or overlaps through an area.
 * The sound is looked up by the selected weapon, the current beast's element and the kind of tile
 * first hit. The avatar's own projectile hitting the arena gets a dedicated sound instead and
 * skips the lookup.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle.Settings;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class PlayImpactSoundEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap {
        private void Play(ImpactRecord impact) {
            var weaponType = GlobalGameData.I.avatarData.equipment.selectedWeapon;
            // Shard is the fallback if the beast's element type matches none of the four cases
            // below.
            var beastElement = WeaponSoundSettings.BeastElement.Shard;
            
            // Maps the beast's element enum onto the sound settings' own element enum, case by
            // case.
            switch (FightManager.I.beast.identity.element.type) {
                case BeastElementType.Shard:
                    beastElement = WeaponSoundSettings.BeastElement.Shard;
                    break;
                case BeastElementType.Growth:
                    beastElement = WeaponSoundSettings.BeastElement.Growth;
                    break;
                case BeastElementType.Forge:
                    beastElement = WeaponSoundSettings.BeastElement.Forge;
                    break;
                case BeastElementType.Arcane:
                    beastElement = WeaponSoundSettings.BeastElement.Arcane;
                    break;
            }

            if (impact.projectile == FightManager.I.avatar.projectile && impact.didHitArena) {
                // If this projectile belongs to the avatar AND hit the arena, play a distinctive sound
                SoundController.I.PlayOneShot(SettingsManager.I.WeaponSoundSettings.avatarHitArena);
                return;
            }

            // Only the first hit entity decides the sound. An impact with no hit entities plays
            // nothing and logs nothing.
            var firstEntity = impact.hitEntities.FirstOrDefault();

            if (firstEntity == null) {
                return;
            }

            // Scale is the default tile type. Core is checked first, so an entity carrying both a
            // core and a barrier counts as Core.
            var targetTileType = WeaponSoundSettings.TileType.Scale;

            if (firstEntity.TryGetComponent<BeastCore>(out var _)) {
                targetTileType = WeaponSoundSettings.TileType.Core;
            }
            else if (firstEntity.TryGetComponent<BeastBarrier>(out var _)) {
                targetTileType = WeaponSoundSettings.TileType.Barrier;
            }

            var sound = SettingsManager.I.WeaponSoundSettings.GetSound(weaponType, beastElement, targetTileType);

            // A missing weapon, element and tile combination logs a warning naming all three keys
            // and plays nothing.
            if (string.IsNullOrEmpty(sound)) {
                Debug.LogWarning($"No impact sound is setup for {weaponType}_{beastElement}_{targetTileType}");
                return;
            }

            SoundController.I.PlayOneShot(sound);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) => Play(impact);
        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) => Play(impact);
        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact) => Play(impact);
    }
}
