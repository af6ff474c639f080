/*
 * Binds the combo view to the hammer's combo; for a non-hammer ability it passes null instead.
 */
namespace BeastBreaker.Player.Ability
{
    public class HammerAbilityView : PlayerAbilityView
    {
        public Resources.ResourceView comboView;

        public override void SetAbility(PlayerAbility ability)
        {
            base.SetAbility(ability);
            
            this.comboView.SetResource((ability as HammerAbility)?.combo);
        }
    }
}
