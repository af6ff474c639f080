/*
 * Removes block from the ability's own avatar, a fixed amount or all of it, at ability start, at
 * ability end, and whenever a projectile hits or pierces. Every callback goes through Damage,
 * whose target is always the avatar's entity.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
	public class ConsumeBlockEffect : PlayerAbilityEffect,
		IProjectileImpact, IProjectilePierce, IAbilityStart, IAbilityEnd
	{
		#region Inspector

		/// <summary>
		/// Hidden in the inspector while consumeAll is set, because Damage then ignores it.
		/// </summary>
		[HideIfBool("consumeAll")]
		public int amount = 1;
		public bool consumeAll = false;

		#endregion

		#region Effect Methods

		private async Task Damage(Entity target, IDamageDealer source)
		{
			// consumeAll takes precedence over amount.
			if (consumeAll)
				await target.block.LoseAll();
			else
				await target.block.Lose(amount);
		}

		public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Damage(ability.targetAvatar.entity, projectile.entity);
		}

		public async Task OnAbilityStart()
		{
			await Damage(ability.targetAvatar.entity, ability.targetAvatar.entity);
		}

		public async Task OnAbilityEnd()
		{
			await Damage(ability.targetAvatar.entity, ability.targetAvatar.entity);
		}

		public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Damage(ability.targetAvatar.entity, projectile.entity);
		}
		#endregion
	}
}
