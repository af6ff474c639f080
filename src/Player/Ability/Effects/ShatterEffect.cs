/*
 * On impact or pierce, takes the first tile hit and deals 1 damage at a time to tiles adjacent to
 * it on the current beast. Each hit plays a shatter sound and is followed by a pause, up to the
 * variable maximum number of hits. With onlyScales set, the hit tile must be a scale.
 */
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class ShatterEffect : PlayerAbilityEffect, IProjectileImpact, IProjectilePierce {
        [FMODUnity.EventRef] public string shatterSound;
        private const int DamagePerTile = 1;
        public VariableReference maxDamage = new(6);
        public float pauseBetweenHits = .1f;

        [Tooltip("If you want this to affect other tiles like cores, turn this off")]
        public bool onlyScales = true;

        private async Task Damage(Projectile projectile, ImpactRecord impact) {
            // Uses the first hit entity that has a Tile component. It returns early if there is
            // none, or if that tile is not a scale while onlyScales is on.
            var tile = impact.hitEntities.Select(x => x.GetComponent<Tile>()).FirstOrDefault(x => x != null);

            if (tile == null || (onlyScales && tile.GetComponent<BeastScale>() == null)) {
                return;
            }

            // Counts down once per hit. With maxDamage at 6, the loop stops after the sixth tile
            // even if the search returned more.
            var shatterDamage = maxDamage.GetValue(this.ability.variableData, ability.isUpgraded);

            foreach (var adjacent in BeastUtil.GetAdjacentTiles(FightManager.I.beast, tile, this.maxDamage.GetValue(this.ability.variableData, ability.isUpgraded), FilterNonScales)) {
                SoundController.I.PlayOneShot(shatterSound);
                // Each hit is awaited in sequence, so the pause below spaces the hits and sounds
                // apart.
                await this.DealDamage(DamagePerTile, projectile, impact, adjacent.GetComponent<Entity>(), DamageRecord.DamageFlavor.Normal);
                await Await.Seconds(pauseBetweenHits);
                shatterDamage--;

                if (shatterDamage <= 0) {
                    break;
                }
            }
        }

        private bool FilterNonScales(Tile tile) {
            // && binds tighter than ||, so this is true for any dead tile, and for a living
            // non-scale only when onlyScales is on.
            return onlyScales && tile.GetComponent<BeastScale>() == null || !tile.GetComponent<Entity>().isAlive;
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path) => await Damage(projectile, impact);

        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path) => await Damage(projectile, impact);
    }
}
