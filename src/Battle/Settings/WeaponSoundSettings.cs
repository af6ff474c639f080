/*
 * Maps a weapon, a beast element and a tile kind to an FMOD event path stored on a
 * ScriptableObject asset, and also gives each weapon's launch sounds. GetSound chains three
 * lookups: GetWeapon picks the weapon's slot, GetElement picks that weapon's per-element group,
 * and GetTileSound picks the event for the tile kind. An unmatched enum value at any step yields
 * null, and the later steps pass that null through. GetLaunchSound reuses GetWeapon and chooses
 * between the avatar and projectile launch events by movement type.
 */
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.Serialization;

namespace BeastBreaker.Battle.Settings {
    public class WeaponSoundSettings : ScriptableObject {
        [System.Serializable]
        public class Weapon {
            [FMODUnity.EventRef]
            public string avatarLaunch;
            [FMODUnity.EventRef]
            public string projectileLaunch;
            public BeastType shard;
            public BeastType growth;
            public BeastType forge;
            public BeastType arcane;
        }

        [System.Serializable]
        public class BeastType {
            [FMODUnity.EventRef]
            public string scale;
            [FMODUnity.EventRef]
            public string core;
            [FMODUnity.EventRef]
            public string barrier;
        }

        public enum BeastElement {
            Shard,
            Growth,
            Forge,
            Arcane
        }
        
        public enum TileType {
            Scale,
            Core,
            Barrier
        }

        [FMODUnity.EventRef]
        public string avatarHitArena;
        [SerializeField]
        private Weapon swordImpact;
        [SerializeField]
        private Weapon bowImpact;
        [SerializeField]
        private Weapon daggerImpact;
        [SerializeField]
        private Weapon hammerImpact;
        [SerializeField]
        private Weapon spellbookImpact;

        /// <summary>
        /// Example: Hammer, Forge and Core resolve to hammerImpact.forge.core, so a null result
        /// means a lookup found no match.
        /// </summary>
        public string GetSound(WeaponType weaponType, BeastElement beastElement, TileType tileType) {
            var weaponSettings = GetWeapon(weaponType);
            var elementSettings = GetElement(weaponSettings, beastElement);
            return GetTileSound(elementSettings, tileType);
        }
        
        /// <summary>
        /// Unlike GetSound, this returns an empty string rather than null for a movement type other
        /// than Player or Projectile, so callers checking for "no sound" must treat both values as
        /// missing.
        /// </summary>
        public string GetLaunchSound(WeaponType weaponType, AbilityMovementType movementType) {
            var weaponSettings = GetWeapon(weaponType);
            switch (movementType) {
                case AbilityMovementType.Player:
                    return weaponSettings.avatarLaunch;
                case AbilityMovementType.Projectile:
                    return weaponSettings.projectileLaunch;
            }

            return "";
        }

        private Weapon GetWeapon(WeaponType weaponType) {
            switch (weaponType) {
                case WeaponType.Sword:
                    return swordImpact;
                case WeaponType.Bow:
                    return bowImpact;
                case WeaponType.Dagger:
                    return daggerImpact;
                case WeaponType.Hammer:
                    return hammerImpact;
                case WeaponType.Spellbook:
                    return spellbookImpact;
            }

            // Null for a WeaponType not listed above; GetElement and GetTileSound both pass it
            // through as null.
            return null;
        }

        private BeastType GetElement(Weapon weapon, BeastElement element) {
            // Guards against the null GetWeapon returns for an unlisted weapon, so GetSound
            // returns null instead of reading a field.
            if (weapon == null)
                return null;
            
            switch (element) {
                case BeastElement.Shard:
                    return weapon.shard;
                case BeastElement.Growth:
                    return weapon.growth;
                case BeastElement.Forge:
                    return weapon.forge;
                case BeastElement.Arcane:
                    return weapon.arcane;
            }

            return null;
        }

        private string GetTileSound(BeastType beastType, TileType tileType) {
            // Same pass-through guard for a missing element group.
            if (beastType == null)
                return null;
            
            switch (tileType) {
                case TileType.Scale:
                    return beastType.scale;
                case TileType.Core:
                    return beastType.core;
                case TileType.Barrier:
                    return beastType.barrier;
            }

            return null;
        }
    }
}
