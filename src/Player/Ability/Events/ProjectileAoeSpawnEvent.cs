/*
 * Passes a projectile's area-of-effect spawn to this event's effects whose conditions pass. It
 * subscribes when a projectile is added and unsubscribes when it is removed. Because a spawn
 * carries no impact, it builds an impact record from the area's entities so the conditions can be
 * checked against one.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectileAoeSpawnEvent : PlayerAbilityEvent<IProjectileAoeSpawn>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onAoeSpawn += OnProjectileAoeSpawn;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onAoeSpawn -= OnProjectileAoeSpawn;
		}

		private async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect areaOfEffect)
		{
			// The record takes the projectile's current position and move direction, with the
			// reversed direction as the last vector, and is sized by the area's entity count.
			var impact = new ImpactRecord(projectile, projectile.transform.position, projectile.moveDir, projectile.moveDir, -projectile.moveDir, areaOfEffect.entities.Count, false, false, true);

			foreach (var entity in areaOfEffect.entities) impact.AddEntity(entity);

			var conditionData = new CheckConditionData(ability, projectile, impact);

			foreach (var e in effects)
			{
				// Effects run in list order, each awaited before the next; effects receive the
				// area itself, while the built record is used only for the conditions.
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectileAoeSpawn(projectile, areaOfEffect);
			}
		}

		#endregion
	}
}
