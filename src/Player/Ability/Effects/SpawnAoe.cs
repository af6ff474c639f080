/*
 * Flashes an area-of-effect prefab at the projectile's position on ability start, impact, pierce
 * and end of move.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class SpawnAoe : PlayerAbilityEffect, IProjectileImpact, IAbilityStart, IProjectileEndMove, IProjectilePierce {
        public AreaOfEffect aoePrefab;

        /// <summary>
        /// Scale falls back to 1 when the projectile has no area data. The impact record is passed
        /// on only for impact and pierce.
        /// </summary>
        private async Task FlashAoe(Projectile projectile, Vector2 dir, ImpactRecord impact = null) => await projectile.FlashAoe(aoePrefab, projectile.transform.position, dir, projectile.aoeData?.scale ?? 1, impact);

        /// <summary>
        /// Uses the direction from before the hit, so the area is oriented along the incoming path
        /// rather than any direction set by the impact.
        /// </summary>
        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) => await FlashAoe(projectile, impact.preImpactDir, impact);

        /// <summary>
        /// No projectile triggers this event, so the target avatar's own projectile and its move
        /// direction are used.
        /// </summary>
        public async Task OnAbilityStart() {
            await FlashAoe(this.ability.targetAvatar.projectile, this.ability.targetAvatar.projectile.moveDir);
        }

        public async Task OnProjectileEndMove(Projectile projectile, MovePath path) {
            await FlashAoe(projectile, projectile.moveDir);
        }

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) => await FlashAoe(projectile, impact.preImpactDir, impact);
    }
}
