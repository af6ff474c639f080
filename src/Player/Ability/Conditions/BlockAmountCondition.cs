namespace BeastBreaker.Player.Ability.Conditions
{
	/// <summary>
	/// Passes for avatar checks, which have no projectile, and otherwise compares the avatar's
	/// block.
	/// </summary>
	public class BlockAmountCondition : PlayerAbilityEffectCondition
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
			// This condition only applies to projectiles, NOT the avatar, if you need the ability to apply avatar,
			// make yet another condition
			if(conditionData.projectile == null)
				return true;
			
			// The block value is truncated to int before comparing. For example, 2.9 compares as
			// 2.
			return Compare(comparison, (int)conditionData.ability.targetAvatar.entity.block, threshold);
		}
	}
}
