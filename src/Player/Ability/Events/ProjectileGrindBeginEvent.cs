/*
 * Passes the start of a projectile's grind to this ability's grind-begin effects that pass their
 * conditions, one after another. It is subscribed while the projectile is added and unsubscribed
 * on removal.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectileGrindBeginEvent : PlayerAbilityEvent<IProjectileGrindBegin>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onGrindBegin += OnProjectileGrindBegin;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onGrindBegin -= OnProjectileGrindBegin;
		}

		private async Task OnProjectileGrindBegin(Projectile projectile, MovePath path)
		{
			// Built once per grind start and shared by every effect's condition check; no impact
			// is involved.
			var conditionData = new CheckConditionData(ability, projectile, null, path);

			foreach (var e in effects)
			{
				// Awaited in turn, so one effect finishes before the next checks its conditions.
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectileGrindBegin(projectile, path);
			}
		}

		#endregion
	}
}
