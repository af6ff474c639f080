/*
 * Strips one kind of tile modifier from beast parts the ability touches. These are entities hit on
 * impact, pierce, damage dealt or area overlap, every entity inside a newly spawned area, and the
 * entity a dagger detaches from. Each entity is first resolved through a redirect, then checked
 * before removal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class RemoveTileModifierEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeOverlap, IProjectileAoeSpawn, IDaggerDetach {
        /// <summary>
        /// Passed to both the presence check and the removal call as the modifier to match.
        /// </summary>
        [SerializeField] private TileModifier tileModifierPrefab;

        /// <summary>
        /// Entities are handled one at a time in list order, each awaited before the next.
        /// </summary>
        private async Task Remove(List<Entity> entities) {
            foreach (var entity in entities) {
                await this.Remove(entity);
            }
        }

        private async Task Remove(Entity entity) {
            // A redirect swaps in its target entity, so the checks and removal apply to that
            // target rather than to the entity actually hit.
            var redirect = entity.GetComponent<RedirectEntity>();

            if (redirect != null) {
                entity = redirect.targetEntity;
            }

            var breakable = entity.GetComponent<BeastBreakable>();

            // Entities that are not breakable, are dead, or lack this modifier are skipped without
            // any message.
            if (breakable == null || !entity.isAlive || !breakable.HasTileModifier(tileModifierPrefab)) {
                return;
            }

            breakable.RemoveTileModifier(tileModifierPrefab);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) => await Remove(impact.hitEntities);
        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact) => await Remove(impact.hitEntities);
        public async Task OnDealtDamage(Projectile projectile, ImpactRecord impact) => await Remove(impact.hitEntities);
        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe) => await this.Remove(aoe.entities);
        public async Task OnDaggerDetach(Entity entity) => await Remove(entity);
        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) => await Remove(impact.hitEntities);
    }
}
