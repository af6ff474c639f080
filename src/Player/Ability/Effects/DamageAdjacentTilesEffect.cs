/*
 * Splashes ability damage onto the beast tiles a projectile hits and onto every tile next to them,
 * one hit at a time with a pause in between. Impacts and pierces both call Damage. Damage gathers
 * the hit tiles and widens them through the beast's TileAdjacencyMatrix into a set, so overlapping
 * neighbourhoods are damaged once. It then deals the same amount to each living tile entity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Options.Animation;
using BeastBreaker.Options.Time;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityAsync;

namespace BeastBreaker.Player.Ability.Effects
{
	public class DamageAdjacentTilesEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce
	{
		#region Inspector

		public VariableReference damage;
		public float pauseBetweenHits = 0.1f;

		/// <summary>
		/// Re-read from the ability's variable data on every access, using the upgraded value when
		/// the ability is upgraded.
		/// </summary>
		private int realDamage => damage.GetValue(ability.variableData, ability.isUpgraded);

		#endregion

		#region Effect Methods
		
		private async Task Damage(Projectile projectile, ImpactRecord impact)
		{
			// Read once, so every tile in this hit takes the same amount.
			var dmg = realDamage;

			var matrix = FightManager.I.beast.GetComponent<Beasts.Tiles.TileAdjacencyMatrix>();
		
			var tiles = new List<Beasts.Tiles.Tile>();
			foreach (var entity in impact.hitEntities)
			{
				var tile = entity.GetComponent<Beasts.Tiles.Tile>();
				if (tile != null)
				{
					tiles.Add(tile);
				}
			}
			
			// Hit entities without a Tile component are dropped; if none are tiles, nothing is
			// damaged.
			if (tiles.Count > 0)
			{
				// A set: with two neighbouring hit tiles, each is both hit and adjacent to the
				// other, yet is damaged once rather than twice.
				var toDamage = new HashSet<Beasts.Tiles.Tile>();
		
				foreach (var tile in tiles)
				{
					toDamage.Add(tile);
					foreach (var adjacentBeastTile in matrix.GetAdjacentTiles(tile))
					{
						toDamage.Add(adjacentBeastTile);
					}
				}
				
				foreach (var tile in toDamage)
				{
					var tileToDamage = tile.GetComponent<Entity>();
					// Tiles whose entity is missing or no longer alive are skipped.
					if (tileToDamage != null && tileToDamage.isAlive)
					{
						await DealDamage(dmg, projectile, impact, tileToDamage);
						// The pause follows each hit, so n living tiles take about n times
						// pauseBetweenHits seconds.
						await Await.Seconds(pauseBetweenHits);
					}
				}
			}
		}

		public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Damage(projectile, impact);
		}

		public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Damage(projectile, impact);
		}
		#endregion
	}
}
