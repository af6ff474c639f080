/*
 * Runs its ability-end effects when the target avatar reports an ability end, and only between
 * StartListeners and StopListeners.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events
{
    public class AbilityEndEvent : PlayerAbilityEvent<IAbilityEnd>
    {
        public override void StartListeners()
        {
            base.StartListeners();
            
            this.ability.targetAvatar.onAbilityEnd += OnAbilityEnd;
        }
        public override void StopListeners()
        {
            base.StopListeners();
            
            this.ability.targetAvatar.onAbilityEnd -= OnAbilityEnd;
        }
        
        private async Task OnAbilityEnd(PlayerAbility ability)
        {
            CheckConditionData conditionData = new CheckConditionData(ability);
            foreach(IAbilityEnd e in effects)
            {
                // Effects run one at a time in list order, each awaited, and only if its
                // conditions pass for the ability that ended.
                if((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnAbilityEnd();
            }
        }
    }
}
