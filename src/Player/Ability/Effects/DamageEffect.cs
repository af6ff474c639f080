/*
 * Deals a configured amount of damage, with a chosen flavor, to the entities struck by projectile
 * impact, pierce, area overlap and area spawn. Every handler routes to Execute, which passes the
 * whole entity list to DealDamage in a single call.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
	public class DamageEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap, IProjectileAoeSpawn
	{
		[SerializeField]
		private DamageRecord.DamageFlavor damageFlavor;
		public VariableReference damage = new VariableReference("Damage");
        /// <summary>
        /// This is evaluated on each read, so it uses the ability's variable data and upgrade state
        /// as they stand at the moment of the hit.
        /// </summary>
        private int realDamage => damage.GetValue(ability.variableData, ability.isUpgraded);

		private async Task Execute(Projectile projectile, ImpactRecord impact, System.Collections.Generic.List<Entity> entities)
		{
			await DealDamage(realDamage, projectile, impact, entities, damageFlavor);
		}

		public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Execute(projectile, impact, impact.hitEntities);
		}

		public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
		{
			await Execute(projectile, impact, impact.hitEntities);
		}

		public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
		{
			// No impact record exists for a spawned area, so null is passed along with the area's
			// entity list.
			await Execute(projectile, null, aoe.entities);
		}

		public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Execute(projectile, impact, impact.hitEntities);
		}
	}
}
