/*
 * Stops the projectile that triggered the effect and queues its removal. Nothing happens for
 * triggers without a projectile.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using BeastBreaker.UI;
using UnityEngine;
using Galnefen;
using Object = UnityEngine.Object;

namespace BeastBreaker.Player.Ability.Effects
{
    public class DestroyProjectileEffect : UniversalPlayerAbilityEffect
    {
        protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null,
            Records.ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            // Triggers that supply no projectile leave it at its null default, and the effect then
            // does nothing.
            if (projectile != null)
            {
                Debug.Log($"Queuing the destruction of projectile \"{projectile}\" for DestroyProjectileEffect");
                // Stop is called before QueueDestruction, and the removal is queued rather than
                // done on the spot.
                projectile.Stop();
                projectile.QueueDestruction(false);
            }
        }
    }
}
