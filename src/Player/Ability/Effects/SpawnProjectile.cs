/*
 * Spawns new projectiles from the ability and launches them. They appear at the current
 * projectile's position, or at the impact point when there is no projectile. Each one takes its
 * step budget from the steps variable. It is aimed along the impact normal, or else the
 * projectile's move direction, and is made visible. It optionally gets a collision modifier and
 * has its shot queued on the target avatar.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
	public class SpawnProjectile : UniversalPlayerAbilityEffect
	{
		//
		//  Public Fields
		//
		
		public PlayerAbilityProjectile projectileData;
		public VariableReference steps;
		
		// 
		//  Private Methods
		// 
		
		private async Task Spawn(Vector3 position, Vector2 dir)
		{
			// SpawnProjectiles returns how many projectiles it added, and the loop below treats
			// that many entries at the end of ability.projectiles as the new ones.
			var numProjsSpawned = ability.SpawnProjectiles(projectileData, position);
			
			// Example: with 5 projectiles listed after spawning 2, the loop visits indices 4 and
			// 3.
			for (var i = ability.projectiles.Count - 1; i >= ability.projectiles.Count - numProjsSpawned; i--)
			{
				var proj = ability.projectiles[i];
				
				// Set stepsRemaining
				proj.stepsRemaining = steps.GetValue(ability.variableData, ability.isUpgraded);
				
				// Aim
				AsyncUtils.FireAndForget(() => proj.Aim(dir, ability.projectileData, ability));
				
				// Stop hiding and shoot it, pew pew pew
				foreach (var renderer in proj.gameObject.GetComponentsInChildren<Renderer>())
				{
					renderer.enabled = true;
				}

				if (projectileData.doesModifyCollision)
				{
					proj.collision.AddModifier(projectileData.collisionModifier);
				}
				
				// Shots are handed to the avatar as tasks instead of being awaited here, so Spawn
				// returns once all new projectiles are queued.
				ability.targetAvatar.AddShootTask(proj.Shoot(ability.targetAvatar.entity, 1, ability));
			}
		}

		// 
		//  Overrides
		// 

		protected override async Task Execute(
			PlayerAbilityTrigger trigger,
			Projectile projectile = null,
			ImpactRecord impact = null,
			MovePath path = null,
			AreaOfEffect aoe = null,
			int stepCount = 0
		)
		{
			if(projectile == null && impact == null)
				return; // With nothing going on, we can't spawn anything anyways...
			
			Vector3 pos;

			if (projectile != null)
				pos = projectile.transform.position;
			else
				pos = impact.pos;

			Vector2 dir;

			// The impact normal takes priority over the projectile's own direction, so a spawn on
			// impact heads away from the hit surface.
			if (impact != null)
				dir = impact.normalDir;
			else
				dir = projectile.moveDir;

			await Spawn(pos, dir);
		}
	}
}
