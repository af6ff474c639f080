/*
 * Runs its dealt-damage effects whenever the ability reports damage, while the listeners are
 * started.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events
{
    public class DealtDamageEvent : PlayerAbilityEvent<IDealtDamage>
    {
        public override void StartListeners()
        {
            base.StartListeners();
            
            this.ability.onDealtDamage += OnDealtDamage;
        }
        public override void StopListeners()
        {
            base.StopListeners();
            
            this.ability.onDealtDamage -= OnDealtDamage;
        }
        
        private async Task OnDealtDamage(Projectile projectile, ImpactRecord impact)
        {
            // Unlike the ability start and end events, conditions here also see the projectile and
            // the impact record, so effects can filter on what was hit and how.
            CheckConditionData conditionData = new CheckConditionData(ability, projectile, impact);
            foreach(IDealtDamage e in effects)
            {
                if((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnDealtDamage(projectile, impact);
            }
        }
    }
}
