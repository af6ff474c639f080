using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{
    public class Weapon : ScriptableObject
    {
        public WeaponType weaponType;
        public AbilityData[] abilities = new AbilityData[0];
        // Tint of the avatar's weapon sprite while this piece is held.
        public Color weaponViewColor = Color.white;

        public virtual IEnumerable<AbilityData> GetAllAbilities()
        {
            return abilities;
        }
    }
}
