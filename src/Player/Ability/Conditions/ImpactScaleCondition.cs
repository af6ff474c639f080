/*
 * Passes only for entities flagged as beast scales; the check data is not consulted.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class ImpactScaleCondition : RestrictedTargetCondition
	{
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(Entity entity, CheckConditionData conditionData)
		{
			return entity.isBeastScale;
		}
	}
}
