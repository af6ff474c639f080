/*
 * Lists the weapon kinds a Weapon asset records in its weaponType.
 */
namespace BeastBreaker.Data
{
    public enum WeaponType
    {
        Basic,
        Sword,
        Bow,
        Hammer,
        Dagger,
        Spellbook,
    }
}
