/*
 * Serializable record of the avatar's gear: the selected weapon type, the equipped weapons, armor
 * set and snail charms, and which abilities, armor sets and weapons are upgraded or completed.
 * Every query is a List.Contains check, so it matches only the same objects that were stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Data.AvatarEquipment
{
    [Serializable]
    public class AvatarEquipmentData
    {
        public WeaponType selectedWeapon;
        public List<Weapon> equippedWeapons = new List<Weapon>();
        public ArmorSetData equippedArmorSet;
        public List<SnailCharmData> equippedSnails = new List<SnailCharmData>();
        public List<AbilityData> upgradedAbilities = new List<AbilityData>();
        public List<ArmorSetData> upgradedArmorSets = new List<ArmorSetData>();
        // Weapons that already won a fight; the others still count as new.
        public List<Weapon> completedWeapons = new List<Weapon>();

        public IEnumerable<Weapon> GetEquippedWeapons(WeaponType weaponType)
        {
            // Skips null entries and returns a finished list, so later changes to equippedWeapons
            // don't alter a result already taken.
            return equippedWeapons.Where(w => w != null && w.weaponType == weaponType).ToList();
        }

        public bool IsWeaponNew(Weapon weapon)
        {
            return !completedWeapons.Contains(weapon);
        }

        public void SetWeaponCompleted(Weapon weapon)
        {
            // The Contains check keeps completedWeapons free of duplicates when the same weapon
            // wins again.
            if (!completedWeapons.Contains(weapon))
            {
                completedWeapons.Add(weapon);
            }
        }

        public bool IsAbilityUpgraded(Weapon weapon, AbilityData ability)
        {
            return upgradedAbilities.Contains(ability);
        }

        public bool IsEquipmentUpgraded(ArmorSetData armorSet)
        {
            return upgradedArmorSets.Contains(armorSet);
        }
    }
}
