/*
 * Runs its dagger-detach effects whenever the dagger ability reports a dagger leaving an entity.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events
{
    public class DaggerDetachEvent : PlayerAbilityEvent<IDaggerDetach>
    {
        /// <summary>
        /// Listening spans Initialize to OnDestroy, not the StartListeners window; the bound
        /// ability has to be a DaggerAbility. Conditions see only the ability, while the entity
        /// goes to each effect.
        /// </summary>
        public override void Initialize(PlayerAbility ability)
        {
            base.Initialize(ability);

            (ability as DaggerAbility).onDaggerDetach += OnDaggerDetach;
        }
        private void OnDestroy()
        {
            (ability as DaggerAbility).onDaggerDetach -= OnDaggerDetach;
        }
        
        private async Task OnDaggerDetach(Entity entity)
        {
            CheckConditionData conditionData = new CheckConditionData(ability);
            foreach(IDaggerDetach e in effects)
            {
                if((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnDaggerDetach(entity);
            }
        }
    }
}
