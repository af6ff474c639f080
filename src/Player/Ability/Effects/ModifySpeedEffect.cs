/*
 * Multiplies a projectile's speed multiplier by a fixed factor on every step, impact, pierce,
 * damage dealt, area spawn and area overlap it reports.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Effects {
    public class ModifySpeedEffect : PlayerAbilityEffect, IProjectileTakeStep, IProjectileImpact, IProjectilePierce, IDealtDamage, IProjectileAoeSpawn, IProjectileAoeOverlap {
        /// <summary>
        /// The default of 1 leaves speed unchanged.
        /// </summary>
        public float multiplier = 1f;

        private void Modify(Projectile projectile) {
            // The factor compounds, so 0.9 applied over three steps leaves the multiplier at 0.9 ×
            // 0.9 × 0.9 ≈ 0.729 of its starting value.
            projectile.speedMultiplier *= multiplier;
        }

        public async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path) => Modify(projectile);
        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) => Modify(projectile);
        public async Task OnDealtDamage(Projectile projectile, ImpactRecord impact) => Modify(projectile);
        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe) => Modify(projectile);
        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact) => Modify(projectile);
        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) => Modify(projectile);
    }
}
