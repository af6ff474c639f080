/*
 * Passes while the projectile is grinding, and passes unconditionally when no projectile is
 * supplied.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class IsGrindingCondition : PlayerAbilityEffectCondition
	{
		//
		//  Overrides
		//
		
		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			return conditionData.projectile == null || conditionData.projectile.isGrinding;
		}
	}
}
