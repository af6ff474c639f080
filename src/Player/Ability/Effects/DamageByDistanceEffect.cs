/*
 * Deals damage that grows with the distance a projectile has travelled, one point per
 * stepsPerDamage steps. It does so on impact, pierce, area-of-effect overlap and area-of-effect
 * spawn. Each callback works out the amount from the projectile's stepsMoved at the moment it is
 * called.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
	public class DamageByDistanceEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IProjectileAoeOverlap, IProjectileAoeSpawn
	{
		#region Inspector

		/// <summary>
		/// Defaults to 3 steps per point of damage.
		/// </summary>
		public VariableReference stepsPerDamage = new VariableReference(3);

		#endregion

		#region Effect Methods

		private int CalcDamage(Projectile projectile)
		{
			// Example: 8 steps at 3 steps per damage gives floor(8 / 3) = 2; fewer steps than
			// stepsPerDamage give 0.
			return Mathf.FloorToInt(projectile.stepsMoved / stepsPerDamage.GetValue(ability.variableData, ability.isUpgraded));
		}

		public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await DealDamage(CalcDamage(projectile), projectile, impact, impact.hitEntities);
		}

		public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
		{
			await DealDamage(CalcDamage(projectile), projectile, impact, impact.hitEntities);
		}

		public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
		{
			// A spawn has no impact record, so null is passed and the area's entities are the
			// targets.
			await DealDamage(CalcDamage(projectile), projectile, null, aoe.entities);
		}

		public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await DealDamage(CalcDamage(projectile), projectile, impact, impact.hitEntities);
		}
		#endregion
	}
}
