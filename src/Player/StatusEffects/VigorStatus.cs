/*
 * While active, hooks each ability the avatar starts. For every damage event that ability deals,
 * each struck entity takes one extra damage. The hook is removed when the ability ends.
 */
using System.Threading.Tasks;
using UnityEngine;
using DG.Tweening;
using BeastBreaker.Shared;
using BeastBreaker.Records;
using BeastBreaker.Player.Ability;

namespace BeastBreaker.Player.StatusEffects {
    public class VigorStatus : StatusEffect {
        protected override void StartListeners() {
            avatar.onAbilityStart += OnAvatarAbilityStart;
            avatar.onAbilityEnd += OnAvatarAbilityEnd;
        }
        protected override void StopListeners() {
            avatar.onAbilityStart -= OnAvatarAbilityStart;
            avatar.onAbilityEnd -= OnAvatarAbilityEnd;
        }
        private async Task OnAvatarAbilityStart(PlayerAbility ability) {
            ability.onDealtDamage += OnDealtDamage;
        }
        private async Task OnAvatarAbilityEnd(PlayerAbility ability) {
            ability.onDealtDamage -= OnDealtDamage;
        }
        private async Task OnDealtDamage(Projectile projectile, ImpactRecord impact) {
            foreach (Entity entity in impact.hitEntities) {
                // Entities at 1 health or less are skipped: an entity left at 5 health takes the
                // extra point, and one left at 1 does not. The sound plays once per qualifying
                // entity.
                if (entity.health > 1) {
                    PlayActivateSound();
                    await entity.Damage(1, projectile.entity, impact, false, DamageRecord.DamageFlavor.Normal);
                }
            }
        }
    }
}
