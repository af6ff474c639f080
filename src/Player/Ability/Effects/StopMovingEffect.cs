using System.Threading.Tasks;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
	public class StopMovingEffect : UniversalPlayerAbilityEffect
	{
		//
		//  Public Enums
		//
		
		public enum Target
		{
			Projectile,
			Avatar
		}

		//
		//  Public Fields
		//
		
		public Target target;

		// 
		//  Overrides
		//

		protected override async Task Execute(
			PlayerAbilityTrigger trigger,
			Projectile projectile = null,
			Records.ImpactRecord impact = null,
			MovePath path = null,
			AreaOfEffect aoe = null,
			int stepCount = 0
		)
		{
			// The field `target` is read as this.target; the local shadows it.
			var target = projectile;
			
			// If there is no projectile, or the thing we want to stop is the avatar...
			if(target == null || this.target == Target.Avatar)
				target = ability.targetAvatar.projectile; // ...make the target the avatar.

			// With no projectile this relies on targetAvatar.projectile not being null.
			target.Stop();
			
			// The impact dir needs to be reverted if our player is in this post execution, or it'll bounce back at us
			if (impact != null)
				target.moveDir = impact.preImpactDir;
		}
	}
}
