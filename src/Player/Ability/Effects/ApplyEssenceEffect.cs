/*
 * Counts and fires the target avatar's essence each time a projectile hits or pierces, up to a cap
 * tracked by the avatar's currentEssenceActivations. Both callbacks route into one Apply method,
 * which ignores records flagged as pierces. With an essence equipped it runs the essence and then
 * the onApplyEssence handlers; with none it runs only the handlers, and the cap is built from
 * DEFAULT_BOUNCE_COUNT instead of the essence's numBounces.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
	public class ApplyEssenceEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce
	{
		/// <summary>
		/// Base count handed to essenceActivations.Calculate when the avatar has no essence.
		/// </summary>
		private const int DEFAULT_BOUNCE_COUNT = 3;

		#region Effect Methods

		private async Task Apply(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			// A record with isPierce set does nothing here; a null impact does not match the
			// pattern, so it is processed.
			if (impact is { isPierce: true }) return;

			if (ability.targetAvatar.essence != null)
			{
				// The counter lives on the avatar, not on this effect, and this class only ever
				// increments it, so hits after the cap is reached are ignored here.
				if (ability.targetAvatar.currentEssenceActivations < ability.targetAvatar.essenceActivations.Calculate(ability.targetAvatar.essence.numBounces))
				{
					ability.targetAvatar.currentEssenceActivations++;
					await ability.targetAvatar.essence.Apply(projectile, impact);
					// A missing onApplyEssence handler becomes a completed task, so the await
					// still succeeds.
					await (ability.targetAvatar.onApplyEssence?.Invoke(impact) ?? Task.CompletedTask);
				}
			}
			else
			{
				if (ability.targetAvatar.currentEssenceActivations < ability.targetAvatar.essenceActivations.Calculate(DEFAULT_BOUNCE_COUNT))
				{
					ability.targetAvatar.currentEssenceActivations++;
					await (ability.targetAvatar.onApplyEssence?.Invoke(impact) ?? Task.CompletedTask);
				}
			}
		}
		
		public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Apply(projectile, impact, path);
		}

		public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Apply(projectile, impact, path);
		}
		#endregion
	}
}
