using BeastBreaker.Data;

namespace BeastBreaker.Player.Ability.Conditions
{
	/// <summary>
	/// Passes for avatar checks; for projectiles it compares movePath.bounceCount.
	/// </summary>
	public class BounceCountCondition : PlayerAbilityEffectCondition
	{
		//
		//  Public Fields
		//
		
		public CompareOp comparison;
		public VariableReference threshold;
		
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			// We don't need to evaluate for the avatar, because it does not bounce around the place, unless we want
			// to (for various reasons not aware of presently ;D). So if this condition is being evaluating for the avatar..
			// just pass it silently
			if (conditionData.projectile == null)
				return true;
			
			// The threshold is resolved per call, so upgraded abilities can use a different value.
			return Compare(comparison, conditionData.projectile.movePath.bounceCount, threshold.GetValue(conditionData.ability.abilityData, conditionData.ability.isUpgraded));
		}
	}
}
