/*
 * Compares how many steps the projectile has moved against a fixed integer threshold using the
 * chosen operator; with no projectile it passes.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class StepsTakenCondition : PlayerAbilityEffectCondition
	{
		//
		//  Public Fields
		//
		
		public CompareOp comparison;
		public int threshold;
		
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			// Projectiles only, for now
			if (conditionData.projectile == null)
				return true;
			
			return Compare(comparison, conditionData.projectile.stepsMoved, threshold);
		}
	}
}
