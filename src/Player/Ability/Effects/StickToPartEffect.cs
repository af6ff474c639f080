using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
	public class StickToPartEffect : PlayerAbilityEffect, IProjectileImpact
	{
		// 
		//  Private Methods
		//

		/// <summary>
		///		Attaches dagger to object, allowing player to pick up
		/// </summary>
		private void Attach(Projectile projectile, ImpactRecord impact)
		{
			// Dead entities are skipped. If none are alive, the dagger does not attach.
			var firstLiveEntity = impact.hitEntities.FirstOrDefault(e => e.isAlive);
			if (firstLiveEntity != null)
			{
				//move dagger to hit point
				projectile.transform.position = impact.pos;
				
				//change daggers parent to part that was hit preserving local scale
				projectile.transform.SetParent(firstLiveEntity.transform);
				
				// Send OnAttachToObject to the dagger
				if (projectile.TryGetComponent(out DaggerItem daggerItem))
				{
					// Not awaited, so the impact handler returns before the dagger finishes
					// attaching.
					AsyncUtils.FireAndForget(() => daggerItem.OnAttachToObject(firstLiveEntity));
				}
				else
				{
					Debug.LogError($"Dagger {projectile.name} does not have a DaggerItem component!", projectile);
				}
			}
		}

		// 
		//  Event Handlers
		// 

		public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			Attach(projectile, impact);
		}
	}
}
