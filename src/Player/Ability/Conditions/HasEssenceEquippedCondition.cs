/*
 * Passes only when the ability's target avatar has a non-null essence, for projectiles and the
 * avatar alike.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class HasEssenceEquippedCondition : PlayerAbilityEffectCondition
	{
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			return conditionData.ability.targetAvatar.essence != null;
		}
	}
}
