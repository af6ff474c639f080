/*
 * Passes when the impact could not deal damage and did not hit the arena; a missing projectile or
 * impact passes by default.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class ImpactNonDamageableCondition : PlayerAbilityEffectCondition
	{
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			if (conditionData.projectile == null || conditionData.impact == null)
				return true;
			
			return !(conditionData.impact.canDoDamage || conditionData.impact.didHitArena);
		}
	}
}
