/*
 * Passes each projectile pierce to this ability's pierce effects whose conditions pass, in list
 * order. The handler is subscribed when a projectile is added and unsubscribed when it is removed.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectilePierceEvent : PlayerAbilityEvent<IProjectilePierce>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onPierce += OnProjectilePierce;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onPierce -= OnProjectilePierce;
		}

		private async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			// Both the pierce's impact record and the path are available for the conditions.
			var conditionData = new CheckConditionData(ability, projectile, impact, path);

			foreach (var e in effects)
			{
				// Each passing effect finishes before the next one's conditions are checked.
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectilePierce(projectile, impact, path);
			}
		}

		#endregion
	}
}
