/*
 * Instantiates a new copy of the particles prefab for each of five ability events it listens to.
 * Damage and impact events place it at the impact point, rotated by the impact's normal angle. AoE
 * spawn and overlap use the projectile's position, and ability start uses the target avatar's, all
 * at angle zero.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
	public class SpawnParticlesDEPRECATEDEffect : PlayerAbilityEffect, IDealtDamage, IProjectileImpact, IProjectileAoeSpawn, IProjectileAoeOverlap, IAbilityStart
	{
		//
		//  Public Fields
		//
		
		public GameObject particles;
		
		//
		//  Private Methods
		//
		
		private void Spawn(Vector3 position, float normalAngle)
		{
			Instantiate(particles, position, VoHelp2D.GetQuaternion(normalAngle));
		}

		// 
		//  Event Handlers
		// 

		public async Task OnDealtDamage(Projectile projectile, Records.ImpactRecord impact)
		{
			Spawn(impact.pos, impact.normalAngle);
		}

		public async Task OnProjectileImpact(Projectile projectile, Records.ImpactRecord impact, MovePath path)
		{
			Spawn(impact.pos, impact.normalAngle);
		}

		public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
		{
			Spawn(projectile.transform.position, 0);
		}

		public async Task OnProjectileAoeOverlap(Projectile projectile, Records.ImpactRecord impact)
		{
			// The overlap's impact record is not used; the particles appear at the projectile
			// instead.
			Spawn(projectile.transform.position, 0);
		}
		
		public async Task OnAbilityStart()
		{
			Spawn(ability.targetAvatar.transform.position, 0);
		}
	}
}
