/*
 * When a projectile ends its move or impacts, flashes its area of effect at its current position
 * and direction a variable number of times, waiting a fixed delay before each flash.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityAsync;

namespace BeastBreaker.Player.Ability.Effects {
    public class MultiAoeDamage : PlayerAbilityEffect, IProjectileEndMove, IProjectileImpact {
        public VariableReference repeatCount;
        public float delayBetweenHits = .075f;

        private async Task SpawnAoe(Projectile projectile) {
            // The count is read from the ability's variable data and upgrade state. A count of
            // zero or less flashes nothing but still waits once below.
            var count = repeatCount.GetValue(ability.variableData, ability.isUpgraded);

            for (var i = 0; i < count; i++) {
                await Await.Seconds(delayBetweenHits);
                await projectile.FlashAoe(projectile.transform.position, projectile.moveDir);
            }

            // The caller resumes only after this final wait. With a count of 3 and the 0.075
            // default, that is about 0.3 s of waiting plus the flashes themselves.
            await Await.Seconds(delayBetweenHits);
        }


        public async Task OnProjectileEndMove(Projectile projectile, MovePath path) {
            await SpawnAoe(projectile);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) => await SpawnAoe(projectile);
    }
}
