/*
 * Attaches a tile modifier to beast parts the ability touches: on impact, pierce, damage dealt,
 * area-of-effect spawn or overlap, and dagger attachment. Every callback funnels into the
 * per-entity Apply. Apply follows a RedirectEntity to its target, then skips entities without a
 * BeastBreakable, dead ones, or ones already holding this prefab, so repeated hits never stack the
 * same modifier. Each new modifier is parented under the entity and announced with a yellow stamp
 * unless it hides that.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects
{
	public class ApplyTileModifierEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeOverlap, IProjectileAoeSpawn, IDaggerAttach
	{
		#region Inspector

		[SerializeField] private TileModifier tileModifierPrefab;

		#endregion

		#region Effect Methods

		private async Task Apply(List<Entity> entities)
		{
			// Entities are handled one at a time in list order; an empty list does nothing.
			foreach (var entity in entities) await Apply(entity);
		}

		private async Task Apply(Entity entity)
		{
			var redirect = entity.GetComponent<RedirectEntity>();

			// Redirection comes before every check, so the alive and duplicate checks and the new
			// modifier all apply to the redirect target.
			if (redirect != null) entity = redirect.targetEntity;

			var breakable = entity.GetComponent<BeastBreakable>();
			if (breakable == null || !entity.isAlive || breakable.HasTileModifier(tileModifierPrefab)) return;

			// With false, the instance keeps its local position, rotation and scale relative to
			// the new parent instead of its world placement.
			var mod = Instantiate(tileModifierPrefab, entity.transform, false);
			breakable.AddTileModifier(mod);
			
			// The stamp shows "+" and the modifier's short name at the center of the part's tile
			// shape, with the arena bounds passed along.
			if(!mod.hideApplyStamp) SingletonManager<VoStampManager>.I.Stamp("+" + mod.tooltipData.GetShortName(), Color.yellow, breakable.tile.GetComponent<TileShape>().GetCenter(), VisualSettings.I.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
		}

		public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Apply(impact.hitEntities);
		}
		
		public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
		{
			await Apply(impact.hitEntities);
		}

		public async Task OnDealtDamage(Projectile projectile, ImpactRecord impact)
		{
			await Apply(impact.hitEntities);
		}

		public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
		{
			await Apply(aoe.entities);
		}

		public async Task OnDaggerAttach(Entity entity)
		{
			await Apply(entity);
		}
		
		public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
		{
			await Apply(impact.hitEntities);
		}
		#endregion
	}
}
