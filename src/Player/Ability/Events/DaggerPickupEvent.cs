/*
 * Runs its dagger-pickup effects when the dagger ability reports a pickup, which the ability does
 * after raising its knife count.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events
{
    public class DaggerPickupEvent : PlayerAbilityEvent<IDaggerPickup>
    {
        /// <summary>
        /// Subscribed from Initialize until OnDestroy regardless of StartListeners, and the bound
        /// ability has to be a DaggerAbility for the cast to work.
        /// </summary>
        public override void Initialize(PlayerAbility ability)
        {
            base.Initialize(ability);

            (ability as DaggerAbility).onDaggerPickup += OnDaggerPickup;
        }
        private void OnDestroy()
        {
            (ability as DaggerAbility).onDaggerPickup -= OnDaggerPickup;
        }
        
        private async Task OnDaggerPickup()
        {
            CheckConditionData conditionData = new CheckConditionData(ability);
            foreach(IDaggerPickup e in effects)
            {
                if((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnDaggerPickup();
            }
        }
    }
}
