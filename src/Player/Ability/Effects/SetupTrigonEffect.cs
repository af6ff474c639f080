/*
 * When an area spawns, feeds a trigon area its points: the target avatar's position first, then
 * each of the ability's projectiles in list order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Player.Ability.Events;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Effects {
    public class SetupTrigonEffect : PlayerAbilityEffect, IProjectileAoeSpawn {
        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe) {
            // Needs at least two projectiles, which with the avatar gives three or more points.
            // Otherwise it logs an error and leaves the area untouched.
            if (ability.projectiles.Count < 2) {
                Debug.LogError("Unable to setup trigon because there are less than 2 projectiles");
                return;
            }

            var trigon = aoe.GetComponent<TrigonAreaOfEffect>();

            var points = new List<Vector3> {
                ability.targetAvatar.transform.position
            };

            foreach (var p in this.ability.projectiles) {
                points.Add(p.transform.position);
            }

            trigon.SetPoints(points);
        }
    }
}
