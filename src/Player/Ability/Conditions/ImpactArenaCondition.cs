/*
 * Passes when the impact record says the arena was hit, and passes by default whenever either the
 * projectile or the impact is missing.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class ImpactArenaCondition : PlayerAbilityEffectCondition
	{
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			if (conditionData.projectile == null || conditionData.impact == null)
				return true;
			
			return conditionData.impact.didHitArena;
		}
	}
}
