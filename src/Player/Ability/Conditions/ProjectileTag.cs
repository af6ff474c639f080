namespace BeastBreaker.Player.Ability.Conditions
{
	/// <summary>
	/// Passes for avatar checks and otherwise matches the projectile's GameObject tag.
	/// </summary>
	public class ProjectileTag : PlayerAbilityEffectCondition
	{
		//
		//  Public Fields
		//
		
		[GameObjectTag]
		public string tag;
		
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			// Again, only worry about projectiles, which you're better off making separate conditions for
			if(conditionData.projectile == null)
				return true;
			
			return conditionData.projectile.CompareTag(tag);
		}
	}
}
