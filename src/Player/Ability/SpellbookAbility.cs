/*
 * Spellbook ability whose weapon resource count is the avatar's charge.
 */
namespace BeastBreaker.Player.Ability
{
    public class SpellbookAbility : PlayerAbility
    {
        public override int GetWeaponResourceCount()
        {
            return (int)targetAvatar.charge;
        }
    }
}
