using System.Collections.Generic;
using BeastBreaker.Data;

namespace Host
{
    // The abilities of the bow, dagger, hammer and spellbook, built as the game's prefabs.
    public static class Weapons
    {
        public static IEnumerable<AbilityData> Abilities(Prefabs prefabs, WeaponType type)
        {
            return new AbilityData[0];
        }
    }
}
