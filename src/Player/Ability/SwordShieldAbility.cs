/*
 * Sword and shield ability that counts the avatar's actions as its weapon resource.
 */
namespace BeastBreaker.Player.Ability
{
    public class SwordShieldAbility : PlayerAbility
    {
        public override int GetWeaponResourceCount()
        {
            return (int)targetAvatar.actions;
        }
    }
}
