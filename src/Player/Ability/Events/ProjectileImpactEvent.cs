/*
 * Passes each projectile impact to this ability's impact effects whose conditions pass, one at a
 * time. Its handler is attached to a projectile when added and detached on removal, so only
 * projectiles currently in the ability are heard.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectileImpactEvent : PlayerAbilityEvent<IProjectileImpact>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onImpact += OnProjectileImpact;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onImpact -= OnProjectileImpact;
		}

		private async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			// Both the impact record and the path go into the condition data, and one instance
			// serves every effect.
			var conditionData = new CheckConditionData(ability, projectile, impact, path);

			foreach (var e in effects)
			{
				// Each passing effect is awaited before the next is checked.
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectileImpact(projectile, impact, path);
			}
		}

		#endregion
	}
}
