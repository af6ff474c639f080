/*
 * Passes only while the fight's current beast reports the configured condition as active; the
 * incoming check data is ignored.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class BeastConditionCondition : PlayerAbilityEffectCondition
	{
		//
		//  Public Fields
		//
		
		public Data.BeastConditionType condition;

		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			return FightManager.I.beast.IsConditionActive(condition);
		}
	}
}
