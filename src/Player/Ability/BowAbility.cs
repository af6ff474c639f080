/*
 * Bow ability: the ammo cost is taken from ability data according to upgrade state, and the weapon
 * resource count is the avatar's ammo converted to int.
 */
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    public class BowAbility : PlayerAbility
    {
        public int ammoCost => GetAmmoCost();
        
        public int GetAmmoCost()
        {
            if (!isUpgraded) return abilityData.baseAmmoCost;
            else return abilityData.upgradedAmmoCost;
        }

        public override int GetWeaponResourceCount()
        {
            return (int)targetAvatar.ammo;
        }
    }
}
