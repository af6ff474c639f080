/*
 * Passes the start of a projectile's move to this ability's start-move effects whose conditions
 * pass, each awaited in turn. Subscription follows the projectile's add and remove calls.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events
{
	public class ProjectileStartMoveEvent : PlayerAbilityEvent<IProjectileStartMove>
	{
		#region Event Methods

		public override void OnProjectileAdded(Projectile projectile)
		{
			projectile.onStartMove += OnProjectileStartMove;
		}

		public override void OnProjectileRemoved(Projectile projectile)
		{
			projectile.onStartMove -= OnProjectileStartMove;
		}

		private async Task OnProjectileStartMove(Projectile projectile)
		{
			// Only the ability and the projectile exist when a move starts, so no impact or path
			// is supplied.
			var conditionData = new CheckConditionData(ability, projectile);

			foreach (var e in effects)
			{
				// Effects run one at a time, in list order.
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnProjectileStartMove(projectile);
			}
		}

		#endregion
	}
}
