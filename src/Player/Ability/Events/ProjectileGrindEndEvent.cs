/*
 * Passes the end of a projectile's grind to this ability's grind-end effects whose conditions
 * pass, each awaited in order. Subscribing on projectile add and unsubscribing on removal keep
 * removed projectiles from reaching these effects.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectileGrindEndEvent : PlayerAbilityEvent<IProjectileGrindEnd>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onGrindEnd += OnProjectileGrindEnd;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onGrindEnd -= OnProjectileGrindEnd;
		}

		private async Task OnProjectileGrindEnd(Projectile projectile, MovePath path)
		{
			// No impact is involved at a grind's end, only the path travelled.
			var conditionData = new CheckConditionData(ability, projectile, null, path);

			foreach (var e in effects)
			{
				// Effects whose conditions fail are skipped; the rest run one at a time.
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectileGrindEnd(projectile, path);
			}
		}

		#endregion
	}
}
