/*
 * Runs its dagger-attach effects each time the dagger ability reports a dagger attaching to an
 * entity.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events
{
    public class DaggerAttachEvent : PlayerAbilityEvent<IDaggerAttach>
    {
        /// <summary>
        /// Hooks in Initialize and unhooks in OnDestroy, so it listens for the component's whole
        /// life rather than a Start/StopListeners window; the ability must be a DaggerAbility.
        /// </summary>
        public override void Initialize(PlayerAbility ability)
        {
            base.Initialize(ability);

            (ability as DaggerAbility).onDaggerAttach += OnDaggerAttach;
        }
        private void OnDestroy()
        {
            (ability as DaggerAbility).onDaggerAttach -= OnDaggerAttach;
        }
        
        private async Task OnDaggerAttach(Entity entity)
        {
            CheckConditionData conditionData = new CheckConditionData(ability);
            foreach(IDaggerAttach e in effects)
            {
                if((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnDaggerAttach(entity);
            }
        }
    }
}
