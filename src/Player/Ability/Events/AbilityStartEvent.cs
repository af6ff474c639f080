/*
 * Runs its ability-start effects when the target avatar reports an ability start, while the
 * listeners are started.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events
{
    public class AbilityStartEvent : PlayerAbilityEvent<IAbilityStart>
    {
        public override void StartListeners()
        {
            base.StartListeners();
            
            this.ability.targetAvatar.onAbilityStart += OnAbilityStart;
        }
        public override void StopListeners()
        {
            base.StopListeners();
            
            this.ability.targetAvatar.onAbilityStart -= OnAbilityStart;
        }
        
        private async Task OnAbilityStart(PlayerAbility ability)
        {
            CheckConditionData conditionData = new CheckConditionData(ability);
            foreach(IAbilityStart e in effects)
            {
                // Each effect whose conditions pass for the starting ability is awaited before the
                // next is checked, so effects run strictly in list order.
                if((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnAbilityStart();
            }
        }
    }
}
