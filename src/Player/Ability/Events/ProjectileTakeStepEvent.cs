/*
 * Passes each step a projectile takes to this ability's step effects whose conditions pass,
 * forwarding the step count and path. The handler is attached when a projectile is added and
 * detached when it is removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectileTakeStepEvent : PlayerAbilityEvent<IProjectileTakeStep>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onTakeStep += OnProjectileTakeStep;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onTakeStep -= OnProjectileTakeStep;
		}

		private async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
		{
			// The step count goes to the effects but not to the condition data, which gets only
			// the path.
			var conditionData = new CheckConditionData(ability, projectile, null, path);

			foreach (var e in effects)
			{
				// Each passing effect is awaited before the next.
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectileTakeStep(projectile, stepCount, path);
			}
		}

		#endregion
	}
}
