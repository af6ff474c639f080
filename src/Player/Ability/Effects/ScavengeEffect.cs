/*
 * Drops pickups of the loot prefab at the impact position whenever a projectile impacts or
 * pierces.
 */
using System.Threading.Tasks;
using BeastBreaker.Pickups;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects {
    public class ScavengeEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce {
        public GameObject lootPrefab;
        /// <summary>
        /// The amount, angle and distance ranges are handed unchanged to the pickup dropper. The
        /// defaults are an amount of 1 to 1, an angle range of 0 to 360 and a distance range of 100
        /// to 200.
        /// </summary>
        public IntRange amount = new(1, 1);
        public FloatRange angleRandomize = new(0, 360);
        public FloatRange scatterDistance = new(100, 200);

        private async Task SpawnLoot(Vector2 position) {
            PickupDropper.SpawnPickups(this.lootPrefab, position, amount, angleRandomize, scatterDistance);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) => await SpawnLoot(impact.pos);
        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) => await SpawnLoot(impact.pos);
    }
}
