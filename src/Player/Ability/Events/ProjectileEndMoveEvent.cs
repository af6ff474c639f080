/*
 * Passes the end of a projectile's move to this ability's end-move effects, in order and only
 * where an effect's conditions pass. The handler is attached in OnProjectileAdded and detached in
 * OnProjectileRemoved, so a removed projectile no longer triggers it.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectileEndMoveEvent : PlayerAbilityEvent<IProjectileEndMove>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onEndMove += OnProjectileEndMove;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onEndMove -= OnProjectileEndMove;
		}

		private async Task OnProjectileEndMove(Projectile projectile, MovePath path)
		{
			// A move's end has no impact, so null takes its place and only the path is supplied.
			var conditionData = new CheckConditionData(ability, projectile, null, path);

			foreach (var e in effects)
			{
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectileEndMove(projectile, path);
			}
		}

		#endregion
	}
}
